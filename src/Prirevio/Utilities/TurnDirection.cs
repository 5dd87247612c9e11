namespace Prirevio.Utilities
{
    /// <summary>
    /// Numbered as ClockDirection: Left is CounterClockwise, Right is Clockwise.
    /// </summary>
    public enum TurnDirection
    {
        None = 0,
        Left = 1,
        Right = 2,
        Around = 3
    }
}
