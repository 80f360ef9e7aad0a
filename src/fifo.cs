namespace Quabera
{
    /// <summary>
    /// Provides the FIFO commands.
    /// </summary>
    public class Fifo
    {
        private Reader _reader;

        internal Fifo(Reader reader) { _reader = reader; }
    }
}
