/*
 * Three-member enum whose values run from 0 to 2.
 */
namespace Workflow
{
    public enum Level
    {
        Value0,
        Value1,
        Value2
    }
}
