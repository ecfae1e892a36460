/*
 * Workflow contract that extends IEventSource, so implementers also supply Saved, Cancelled, Begin
 * and Finish alongside owner, items and data source.
 */
using System.Collections.Generic;
using ns1;

namespace Workflow
{
    public interface IWorkflow : IEventSource
    {
        // Properties
        object Owner { get; }
        IList<object> Items { get; }
        IDataSource DataSource { get; }

        // Methods
        void SetActive(bool active);
        void Run();
    }
}
