/*
 * Contract for any object that exposes a read-only Description string.
 */
namespace Workflow
{
    public interface IDescribed
    {
        // Properties
        string Description { get; }
    }
}
