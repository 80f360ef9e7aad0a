namespace Quabera
{
    /// <summary>
    /// Provides the ISO 15693 ICode commands.
    /// </summary>
    public class ICode : TransponderProtocolBase
    {
        internal ICode(Reader reader) : base(reader) { }
    }
}
