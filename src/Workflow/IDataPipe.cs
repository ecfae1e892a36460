/*
 * Contract for a pipe that produces, consumes and combines objects within an exposed Context, and
 * has Flush and Close methods.
 */
namespace Workflow
{
    public interface IDataPipe
    {
        // Properties
        object Context { get; }

        // Methods
        object Combine(object first, object second);
        object Produce();
        void Consume(object value);
        void Flush();
        void Close();
    }
}
