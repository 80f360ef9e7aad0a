using System;

namespace Quabera
{
    /// <summary>
    /// Represents an EPC Class 1 Gen. 2 tag.
    /// </summary>
    public class Gen2Tag : Tag
    {
        internal Gen2Tag(Uid uid, Reader reader, UInt16 counter, MuxStep mux, short strength, byte sfr)
            : base(uid, TagType.Gen2, reader, counter, mux, strength, sfr)
        { }
    }
}
