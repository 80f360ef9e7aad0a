/*
 * Binds an ISO 15693 tag to TagType.Iso15693, passing uid, reader, counter, mux, strength and sfr
 * unchanged to Tag.
 */
using System;

namespace Quabera
{
    /// <summary>
    /// Represents an ISO 15693 tag.
    /// </summary>
    public class Iso15693Tag : Tag
    {
        internal Iso15693Tag(Uid uid, Reader reader, UInt16 counter, MuxStep mux, short strength, byte sfr)
            : base(uid, TagType.Iso15693, reader, counter, mux, strength, sfr)
        { }
    }
}
