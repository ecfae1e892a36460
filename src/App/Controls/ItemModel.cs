using System;

namespace App.Controls
{
    /// <summary>
    /// Carries no data; handlers learn only that the event happened.
    /// </summary>
    public class ItemEventArgs : EventArgs
    {
    }

    public class ItemModel
    {
    }
}
