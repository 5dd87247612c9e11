namespace Prirevio.Utilities
{
    /// <summary>
    /// One bit per Axis, equal to 1 &lt;&lt; (int)Axis.
    /// </summary>
    [System.Flags]
    public enum AxisFlags
    {
        None = 0,
        X = 1 << (int)Axis.X,
        Y = 1 << (int)Axis.Y,
        Z = 1 << (int)Axis.Z,
        InverseX = 1 << (int)Axis.InverseX,
        InverseY = 1 << (int)Axis.InverseY,
        InverseZ = 1 << (int)Axis.InverseZ
    }
}
