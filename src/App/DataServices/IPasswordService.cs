/*
 * Password contract: a change returns a result code, while validation returns a plain bool.
 */
using TorlaLia.DataConnector.Connector;

namespace App.DataServices
{
    public interface IPasswordService
    {
        ChangePwdResultCode ChangePassword(string oldPassword, string newPassword);

        bool ValidatePassword(string userName, string oldPassword, string newPassword);
    }
}
