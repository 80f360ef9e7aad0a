namespace Quabera
{
    /// <summary>
    /// Provides the ISO 18000-3 Mode 3 commands.
    /// </summary>
    public class Mode3 : TransponderProtocolBase
    {
        internal Mode3(Reader reader) : base(reader) { }
    }
}
