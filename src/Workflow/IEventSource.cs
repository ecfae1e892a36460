/*
 * Contract for an event source that raises Saved and Cancelled and has Begin and Finish methods.
 */
namespace Workflow
{
    public interface IEventSource
    {
        // Events
        event ObjectNotified Saved;
        event SenderPredicate Cancelled;

        // Methods
        void Begin();
        void Finish();
    }
}
