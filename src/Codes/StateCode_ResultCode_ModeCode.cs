/*
 * Holds three code enums; ResultCode starts at 1, so its default value 0 matches no member.
 */
namespace Codes
{
    public enum StateCode
    {
        Value0,
        Value1,
        Value2,
        Value3
    }

    public enum ResultCode
    {
        Value1 = 1,
        Value2
    }

    public enum ModeCode
    {
        Value0,
        Value1,
        Value2,
        Value3
    }
}
