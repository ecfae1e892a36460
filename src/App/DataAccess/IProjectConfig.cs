/*
 * Declares an interface with no members in App.DataAccess.
 */
namespace App.DataAccess
{
    public interface IProjectConfig
    {
    }
}
