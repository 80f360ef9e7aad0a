/*
 * Binds an ICode tag to TagType.ICode, passing uid, reader, counter, mux, strength and sfr
 * unchanged to Tag.
 */
using System;

namespace Quabera
{
    /// <summary>
    /// Represents an I*Code 1 tag.
    /// </summary>
    public class ICodeTag : Tag
    {
        internal ICodeTag(Uid uid, Reader reader, UInt16 counter, MuxStep mux, short strength, byte sfr)
            : base(uid, TagType.ICode, reader, counter, mux, strength, sfr)
        { }
    }
}
