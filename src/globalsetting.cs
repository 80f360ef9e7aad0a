namespace Quabera
{
    /// <summary>
    /// The key of a system setting; its values are the reader's setting numbers.
    /// </summary>
    public enum GlobalSetting : byte
    {
    }
}
