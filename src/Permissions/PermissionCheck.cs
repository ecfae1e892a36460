/*
 * Delegate that takes a permission name and returns a bool answer.
 */
namespace Permissions
{
    public delegate bool PermissionCheck(string permissionName);
}
