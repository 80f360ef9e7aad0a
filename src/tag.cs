/*
 * Abstract base for a detected tag. It holds the UID, tag type and originating reader, plus
 * inventory details (counter, antenna port, signal strength, sfr). Library code can update those
 * details through the internal setters after creation. Create is the factory that picks the
 * subclass from the tag type, and ToString gives the UID as hex.
 */
using System;

namespace Quabera
{
    public abstract class Tag
    {
        protected Uid _uid;
        protected TagType _tagtype;
        protected Reader _reader;
        protected byte _sfr;
        protected short _strength;
        protected MuxStep _mux;
        protected UInt16 _counter;

        /// <summary>
        /// The inventory details are optional and default to zero and to the default MuxStep.
        /// </summary>
        public Tag(Uid uid, TagType tagtype, Reader reader, UInt16 counter = 0, MuxStep mux = default(MuxStep), short strength = 0, byte sfr = 0)
        {
            _uid = uid;
            _tagtype = tagtype;
            _reader = reader;
            _counter = counter;
            _mux = mux;
            _strength = strength;
            _sfr = sfr;
        }

        public Uid Uid { get { return _uid; } }
        public TagType TagType { get { return _tagtype; } }
        public Reader Reader { get { return _reader; } }
        public UInt16 Counter { get { return _counter; } internal set { _counter = value; } }
        public MuxStep AntennaPort { get { return _mux; } internal set { _mux = value; } }
        public short SignalStrength { get { return _strength; } internal set { _strength = value; } }
        public byte Sfr { get { return _sfr; } internal set { _sfr = value; } }

        public override string ToString() { return _uid.ToString(); }

        /// <summary>
        /// Only four tag types have subclasses here. Any other value, including a combination of
        /// flags, reaches the default branch.
        /// </summary>
        public static Tag Create(Uid uid, TagType tagtype, Reader reader, UInt16 counter = 0, MuxStep mux = default(MuxStep), short strength = 0, byte sfr=0)
        {
            switch(tagtype)
            {
                case TagType.ICode: return new ICodeTag(uid, reader, counter, mux, strength, sfr);
                case TagType.Iso15693: return new Iso15693Tag(uid, reader, counter, mux, strength, sfr);
                case TagType.Mode3: return new Mode3Tag(uid, reader, counter, mux, strength, sfr);
                case TagType.Gen2: return new Gen2Tag(uid, reader, counter, mux, strength, sfr);
                // Throws a plain Exception with no message for unsupported types.
                default: throw new Exception();
            }
        }
    }
}
