/*
 * Holds three level enums; SeverityLevel starts at 1, so default(SeverityLevel) is 0 and names no
 * member.
 */
namespace Levels
{
    public enum PriorityLevel
    {
        Value0,
        Value1,
        Value2,
        Value3
    }

    public enum ErrorLevel
    {
        Value0,
        Value1,
        Value2,
        Value3
    }

    public enum SeverityLevel
    {
        Value1 = 1,
        Value2,
        Value3
    }
}
