/*
 * Cloneable item that carries a settable long revision number.
 */
using System;

namespace App.Models
{
    public interface IVersionedItem:ICloneable
    {
        long Revision { get; set; }
    }
}
