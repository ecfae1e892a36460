/*
 * Contract for an object that converts values, guided by a flag, and stores them.
 */
namespace Workflow
{
    public interface IDataConverter
    {
        // Methods
        object Convert(object value, bool flag);
        void Store(object value);
    }
}
