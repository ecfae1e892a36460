/*
 * Attribute that links a main table to a child table through tagged properties, plus two static
 * reflection helpers. ExtractMainID reads the value of the first public instance property tagged
 * MainKey. SetReferID writes a value into the first one tagged ReferKey. A caller can therefore
 * copy a main row's key into a child row by calling the first helper on the parent and passing the
 * result to the second on the child. Both throw InvalidOperationException when no matching
 * property exists.
 */
using System;
using System.Reflection;

namespace TorlaLia.DataConnector.ClassDriver.Entity
{
    /// <summary>
    /// 扩展属性，用来给主表和子表连接
    /// </summary>
    public class IDriverRefer:Attribute
    {
        #region 属性
        private IDriverReferType _type;
        /// <summary>
        /// 链接类型
        /// </summary>
        public IDriverReferType Type { get { return _type; } set { _type = value; } }
        #endregion


        #region 构造

        public IDriverRefer(IDriverReferType type)
        {
            _type = type;
        }
        #endregion

        #region 从实例中抽取联系字段
        public static object ExtractMainID(object instance)
        {
            // Calling with a null instance throws NullReferenceException here, before any lookup.
            PropertyInfo[] props = instance.GetType().GetProperties(BindingFlags.Instance
                                                                                                    | BindingFlags.Public
                                                                                                    | BindingFlags.GetProperty);
            foreach (PropertyInfo prop in props)
            {
                object[] attrs = prop.GetCustomAttributes(typeof(IDriverRefer), true);
                if (attrs != null && attrs.Length > 0)
                {
                    // Only the first IDriverRefer on a property is examined, and inherited
                    // attributes count because inherit is true.
                    IDriverRefer refer = attrs[0] as IDriverRefer;
                    // Returns at the first MainKey match, so a second tagged property is never
                    // read.
                    if (refer.Type == IDriverReferType.MainKey)
                        return prop.GetValue(instance, null);
                }
            }
            throw new InvalidOperationException("错误:未为表设置IDriverReferType.MainKey值");
        }

        public static void SetReferID(object instance,object val)
        {
            PropertyInfo[] props = instance.GetType().GetProperties(BindingFlags.Instance
                                                                                                    | BindingFlags.Public
                                                                                                    | BindingFlags.GetProperty);
            foreach (PropertyInfo prop in props)
            {
                object[] attrs = prop.GetCustomAttributes(typeof(IDriverRefer), true);
                if (attrs != null && attrs.Length > 0)
                {
                    IDriverRefer refer = attrs[0] as IDriverRefer;
                    // Properties tagged with another refer type are skipped, and the first
                    // ReferKey match receives val and ends the search.
                    if (refer.Type == IDriverReferType.ReferKey)
                    {
                        prop.SetValue(instance, val, null);
                        return;                        
                    }
                }
            }
            throw new InvalidOperationException("错误:未为表设置IDriverReferType.ReferKey值");
        }
        #endregion

    }    
}
