/*
 * Contract for a labelled validator that checks either a given string or its own state.
 */
namespace Workflow
{
    public interface IValidator
    {
        string Label { get; }
        bool Validate(string value);
        bool Check();
    }
}
