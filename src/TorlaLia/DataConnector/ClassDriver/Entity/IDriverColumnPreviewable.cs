using System;
using TorlaLia.DataConnector.ClassDriver.Entity;

namespace TorlaLia.DataConnector.ClassDriver.Entity
{
    /// <summary>
    /// Column Previewable Attribute
    /// to define which column is allow to preview or not.
    /// </summary>
    public class IDriverColumnPreviewable : Attribute
    {
        private bool _previewable;
        /// <summary>
        /// To define the Column is Previewable.
        /// </summary>
        public bool Previewable
        {
            get { return _previewable; }
            // Public setter lets attribute usage set the value as a named argument, e.g.
            // Previewable = false.
            set { _previewable = value; }
        }
        /// <summary>
        /// Constructor, define Column is Previewable.
        /// </summary>
        /// <param name="prev">set True to Preview.</param>
        public IDriverColumnPreviewable(bool prev)
        {
            _previewable = prev;
        }
        /// <summary>
        /// Constructor, Define Column is Previewable 
        /// </summary>
        public IDriverColumnPreviewable()
        {
            // Bare [IDriverColumnPreviewable] usage means the column can be previewed.
            _previewable = true;
        }
    }
}
