/*
 * Contract for items with a settable name and a validity check.
 */
namespace App.Models
{
    public interface INamedItem
    {
        string Name { get; set; }
        bool IsValid();
    }
}
