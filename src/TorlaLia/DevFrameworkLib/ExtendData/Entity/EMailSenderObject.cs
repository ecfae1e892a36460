/*
 * Serializable mail sender settings. The port is 25 and SSL is off unless set. The password exists
 * in plain form (LoginPwd) and encrypted form (LoginPwd_EC). MailSenderManager clears the plain
 * form before saving and the encrypted form after loading.
 */
using System;
using TorlaLia.CommLibrary.Entity;

namespace TorlaLia.DevFrameworkLib.ExtendData.Entity
{
	[Serializable]
	public class EMailSenderObject : BaseObject
	{
		private string _serverAddress;
		public string ServerAddress
		{
			get { return _serverAddress; }
			set { _serverAddress = value; }
		}

		//默认25
		private int _serverPort = 25;
		public int ServerPort
		{
			get { return _serverPort; }
			set { _serverPort = value; }
		}

		private bool _enableSsl;
		//默认为false
		public bool EnableSsl
		{
			get { return _enableSsl; }
			set { _enableSsl = value; }
		}

		private string _loginName;
		public string LoginName
		{
			get { return _loginName; }
			set { _loginName = value; }
		}

		private string _loginPwd;
		
		public string LoginPwd
		{
			get { return _loginPwd; }
			set { _loginPwd = value; }
		}

		private string _loginPwd_EC;
		
		public string LoginPwd_EC
		{
			get { return _loginPwd_EC; }
			set { _loginPwd_EC = value; }
		}

	}
}
