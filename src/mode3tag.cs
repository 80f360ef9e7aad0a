using System;

namespace Quabera
{
    /// <summary>
    /// Represents an ISO 18000-3 Mode 3 tag.
    /// </summary>
    public class Mode3Tag : Tag
    {
        internal Mode3Tag(Uid uid, Reader reader, UInt16 counter, MuxStep mux, short strength, byte sfr)
            : base(uid, TagType.Mode3, reader, counter, mux, strength, sfr)
        { }
    }
}
