/*
 * Authentication contract: it checks logins from credentials or with a query command, reads the
 * user and domain names, and counts logins per user.
 */
using App.DataAccess;

namespace App.DataServices
{
    public interface IAuthenticator
    {
        string GetUserName();

        bool Authenticate(LoginUser user, string password);

        bool CheckLogin(string server, string database, string userName, string password);

        bool CheckLoginWithQuery(string server, string userName, string password, QueryCommand command);

        string GetDomainName();

        long CountLogins(string server, string database, string userName);
    }
}
