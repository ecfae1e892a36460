/*
 * Adds a lock flag to versioned items; the flag is excluded from XML serialization and marked
 * read-only.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace App.Models
{
    public interface IVersionedItemEx : IVersionedItem, ICloneable
    {
        [ReadOnly(true), XmlIgnore]
        bool IsLocked { get;set; }
    }
}
