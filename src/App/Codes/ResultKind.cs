/*
 * Three-state result; Unknown is the zero value and so the default for unset fields.
 */
namespace App.Codes
{
    public enum ResultKind
    {
        Unknown,
        Active,
        Inactive
    }
}
