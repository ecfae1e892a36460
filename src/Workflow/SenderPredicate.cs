/*
 * Predicate on a sender; when several handlers are combined, invoking it returns only the last
 * handler's bool.
 */
namespace Workflow
{
    public delegate bool SenderPredicate(object sender);
}
