namespace CyreFen
{
    /// <summary>
    /// How a FullScreenUIPanel animates when shown or hidden.
    /// </summary>
    public enum UIPanelAnimationType
    {
        Scale,
        Fade
    }
}
