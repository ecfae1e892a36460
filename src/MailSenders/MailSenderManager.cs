/*
 * Keeps the list of mail sender accounts, persisted through the PersistentCollection base and
 * guarded by lockObject. Passwords are DES-encrypted on save and decrypted on load through the
 * OnWhiteSaveData and OnWhileLoadData hooks. As a result, loaded items carry only LoginPwd and
 * saved items carry only LoginPwd_EC. ServiceConfig.WireCallbacks exposes FindByLoginName to mail
 * code through MailHandlers.
 */
using TorlaLia.DevFrameworkLib.ExtendData.Entity;
using TorlaLia.SyncNavigator.CommLib.LogService.Entity;
using ns34;
using ns70;

namespace MailSenders
{
	/// <summary>
	/// 邮件发送配置管理
	/// </summary>
	public class MailSenderManager : PersistentCollection<EMailSenderObject, EMailSenderObjectColl, MailSenderManager>
	{
		#region 专有

		#region 数据保存位置


        /// <summary>
        /// 信息数据
        /// </summary>
        protected override string DATA_SAVE_PATH
        {
            get
            {
                return "SYNC_EX_DATA";
            }
        }


        protected override string DATA_SAVE_FILE
        {
            get
            {
                return "SYNC_MAIL_SENDER";
            }
        }

        #endregion


        #endregion


        #region 扩展属性和方法



        /// <summary>
        /// 整体覆盖DataColl
        /// </summary>
        /// <param name="emailSenderObjectColl"></param>
        public void ReplaceSenders(EMailSenderObjectColl emailSenderObjectColl)
        {
            // Load and save both run under one lock, so no other locked member of this manager can
            // run between them.
            lock (lockObject)
            {
                this.LoadDataByXMLFile();
                this.SaveData(emailSenderObjectColl);
            }
        }


        #endregion


        protected override string APP_NAME
        {
            get { return "EX_SYNC_MAILSENDER_MANAGER"; }
        }

        protected override  TorlaLia.SyncNavigator.CommLib.LogService.Entity.SystemSource SourceID
        {
            get { return SystemSource.EX_MAILSENDER_IM; }
        }


        public EMailSenderObject FindByLoginName(string loginName)
        {
            lock (lockObject)
            {
                // This is a linear, case-sensitive ordinal scan that returns the first match. A
                // null loginName matches a sender whose LoginName is null.
                foreach (EMailSenderObject sender in DataColl.Items)
                {
                    if (sender.LoginName == loginName)
                        return sender;
                }

                return null;

            }
        }


        /// <summary>
        /// 私钥，必须为8位。DES refuses an all-zero key as weak.
        /// </summary>
        private readonly byte[] DESKey1 = new byte[8] { 0x38, 0x7E, 0x4E, 0x07, 0x3E, 0x6C, 0x7A, 0x4F };

        /// <summary>
        /// 初始化向量，必须为8位。
        /// </summary>
        private readonly byte[] DESIV1 = new byte[8] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };


        protected override bool OnWhileLoadData(EMailSenderObjectColl newColl)
        {
            // The base result is returned unchanged; the loop only converts the passwords.
            bool result = base.OnWhileLoadData(newColl);

            foreach (EMailSenderObject item in newColl.Items)
            {
                if (item != null)
                {
                    // Every item in newColl is changed in place. An empty or missing encrypted
                    // password loads as a null LoginPwd.
                    item.LoginPwd = DecrptString(item.LoginPwd_EC);
                    //内存中不保存加密码
                    item.LoginPwd_EC = null;

                }
            }

            return result;
        }


        protected override void OnWhiteSaveData(EMailSenderObjectColl newColl)
        {
            // This is the mirror of OnWhileLoadData. After it runs, the passed items no longer
            // hold their plain passwords.
            base.OnWhiteSaveData(newColl);

            foreach (EMailSenderObject item in newColl.Items)
            {
                if (item != null)
                {
                    item.LoginPwd_EC = EntryptString(item.LoginPwd);
                    //存储时不保存
                    item.LoginPwd = null;

                }
            }


        }

        private string EntryptString(string pwdString)
        {
            // Null and empty are both stored as null, so an empty password reloads as null rather
            // than "".
            if (string.IsNullOrEmpty(pwdString))
            {
                return null;
            }

            // The same key and IV pair serves both directions. Changing either one makes
            // previously stored LoginPwd_EC values undecryptable.
            return CipherHelper.DESEncrypt(pwdString, DESKey1, DESIV1);


        }


        private string DecrptString(string pwdString)
        {
            if (string.IsNullOrEmpty(pwdString))
            {
                return null;
            }

            return CipherHelper.DESDecrypt(pwdString, DESKey1, DESIV1,false);


        }

    }
}
