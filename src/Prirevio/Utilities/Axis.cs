namespace Prirevio.Utilities
{
    /// <summary>
    /// The six axis directions; the value is also the bit index of the matching AxisFlags flag.
    /// </summary>
    public enum Axis
    {
        X = 0,
        Y = 1,
        Z = 2,
        InverseX = 3,
        InverseY = 4,
        InverseZ = 5
    }
}
