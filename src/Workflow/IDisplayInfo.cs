/*
 * Display details of an item; Bounds is nullable, so an implementation may give no size.
 */
using System;
using System.Drawing;

namespace Workflow
{
    public interface IDisplayInfo
    {
        // Properties
        Size? Bounds { get; }
        string Caption { get; }
        Type ItemType { get; }
    }
}
