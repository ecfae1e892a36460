/*
 * Kinds of customer support channel, numbered from 1: document, mail, redirect message and
 * telephone.
 */
namespace TorlaLia.SyncNavigator.CommLib.CustomerSupport.Entity
{
    public enum SupportHelpType
    {
        Document = 1,          //文档支持
        Mail = 2,              //邮件支持
        Message = 3,           //跳转支持
        Tel = 4,               //电话支持
    }
}
