/*
 * Declares two empty classes, LoginUser and ReportDocument.
 */
namespace App.DataServices
{
    public class LoginUser
    {
    }

    public class ReportDocument
    {
    }
}
