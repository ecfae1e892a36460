namespace TorlaLia.CommLibrary.Entity
{
    /// <summary>
    /// 返回結果Integer
    /// </summary>
    public class CommResultFA : CommResult<int>
    {
        /// <summary>
        /// 依 ResultCode 解析訊息
        /// </summary>
        /// <returns>訊息字串</returns>
        public override string ParseMessage()
        {
            // No code is mapped to a message; every Code is formatted as unknown.
            return string.Format(resCommResult.UNKNOWN, Code);
        }
    }
}
