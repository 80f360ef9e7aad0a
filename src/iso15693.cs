namespace Quabera
{
    /// <summary>
    /// Provides the ISO 15693 commands.
    /// </summary>
    public class Iso15693 : TransponderProtocolBase
    {
        internal Iso15693(Reader reader) : base(reader) { }
    }
}
