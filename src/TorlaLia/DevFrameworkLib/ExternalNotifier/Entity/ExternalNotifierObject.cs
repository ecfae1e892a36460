/*
 * Holds the settings for one external notification as plain data: a notifier type, a free-text
 * custom condition, and three groups of settings for running a file, sending mail or writing a
 * file. Each property reads or writes its own private field and does nothing else. The class never
 * links the type to a group, so every group keeps its values whatever the type is. The
 * Serializable attribute lets runtime serialization copy the private fields.
 */
using System;

namespace TorlaLia.DevFrameworkLib.ExternalNotifier.Entity
{
    /// <summary>
    /// 外部通知對象類
    /// </summary>
    [Serializable]
    public class ExternalNotifierObject
    {
        /// <summary>
        /// Setting the type does not clear or check the groups below, so whoever reads this object
        /// must pick the group that matches it.
        /// </summary>
        private ExternalNotifierType _notifierType;
        /// <summary>
        /// Kept as raw text: nothing here parses or checks it, and it stays null until it is set.
        /// </summary>
        private string _customConds;

        // 情況1: 執行指定的外部文件(可執行文件、批處理文件等)
        private string _executeFilePath;
        private string _executeFileArgs;
        /// <summary>
        /// Defaults to false until it is set, like the append flag below.
        /// </summary>
        private Boolean _executeFileIsWait;

        // 情況2: 發送郵件
        private string _sendMailSender;
        /// <summary>
        /// Stored as given, with no address format check in this class.
        /// </summary>
        private string _sendMailReceiver;
        private string _sendMailTitle;
        private string _sendMailContent;

        // 情況3: 寫檔
        private string _writeFilePath;
        private string _writeFileContent;
        /// <summary>
        /// Defaults to false when unset, since a Boolean field starts at false.
        /// </summary>
        private Boolean _writeFileIsAppend;

        /// <summary>
        /// 通知類型
        /// </summary>
        public ExternalNotifierType NotifierType
        {
            get { return _notifierType; }
            // Like every setter here, this assigns the value directly with no null or range check,
            // so a null or empty value reaches whatever code acts on the object.
            set { _notifierType = value; }
        }
        /// <summary>
        /// 自訂條件
        /// </summary>
        public string CustomConds
        {
            get { return _customConds; }
            set { _customConds = value; }
        }

        /// <summary>
        /// 執行文件路徑名(可執行文件、批處理等)
        /// </summary>
        public string ExecuteFilePath
        {
            get { return _executeFilePath; }
            set { _executeFilePath = value; }
        }
        /// <summary>
        /// 執行文件的參數
        /// </summary>
        public string ExecuteFileArgs
        {
            get { return _executeFileArgs; }
            set { _executeFileArgs = value; }
        }
        /// <summary>
        /// 指示執行時是否等待完成
        /// </summary>
        public Boolean ExecuteFileIsWait
        {
            get { return _executeFileIsWait; }
            set { _executeFileIsWait = value; }
        }

        /// <summary>
        /// 發送郵件者郵箱地址
        /// </summary>
        public string SendMailSender
        {
            get { return _sendMailSender; }
            set { _sendMailSender = value; }
        }
        /// <summary>
        /// 接收郵件者郵箱地址
        /// </summary>
        public string SendMailReceiver
        {
            get { return _sendMailReceiver; }
            set { _sendMailReceiver = value; }
        }
        /// <summary>
        /// 發送郵件主題
        /// </summary>
        public string SendMailTitle
        {
            get { return _sendMailTitle; }
            set { _sendMailTitle = value; }
        }
        /// <summary>
        /// 發送郵件正文文本
        /// </summary>
        public string SendMailContent
        {
            get { return _sendMailContent; }
            set { _sendMailContent = value; }
        }

        /// <summary>
        /// 寫檔路徑文件名
        /// </summary>
        public string WriteFilePath
        {
            get { return _writeFilePath; }
            set { _writeFilePath = value; }
        }
        /// <summary>
        /// 要寫入文件的文本內容
        /// </summary>
        public string WriteFileContent
        {
            get { return _writeFileContent; }
            set { _writeFileContent = value; }
        }
        /// <summary>
        /// 指示是否以追加方式進行寫入
        /// </summary>
        public Boolean WriteFileIsAppend
        {
            get { return _writeFileIsAppend; }
            set { _writeFileIsAppend = value; }
        }
    }
}
