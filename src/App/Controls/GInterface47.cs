/*
 * Delegates for selection changes and item activation, plus an internal contract for reading the
 * selected item and its text.
 */
namespace App.Controls
{
    public delegate void SelectionChangedHandler(object sender, ItemEventArgs e, int selectedIndex);
    public delegate void ItemActivatedHandler(object sender, ItemEventArgs e);
    internal interface IItemProvider
    {
        ItemModel GetSelectedItem();
        string GetItemText();
    }
}
