/*
 * Notification delegate that receives only the sender and returns nothing.
 */
namespace Workflow
{
    public delegate void ObjectNotified(object sender);
}
