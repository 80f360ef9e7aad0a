namespace Quabera
{
    /// <summary>
    /// Provides the ISO 18000Gen2 commands.
    /// </summary>
    public class Gen2 : TransponderProtocolBase
    {
        internal Gen2(Reader reader) : base(reader) { }
    }
}
