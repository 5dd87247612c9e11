namespace CyreFen
{
    /// <summary>
    /// Data that is stored in the save game under its own key.
    /// </summary>
    public interface ISaveableJSON
    {
        string SaveKey { get; }
    }
}
