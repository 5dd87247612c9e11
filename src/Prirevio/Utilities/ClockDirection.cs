namespace Prirevio.Utilities
{
    /// <summary>
    /// Numbered as TurnDirection: Clockwise is Right, CounterClockwise is Left.
    /// </summary>
    public enum ClockDirection
    {
        None = 0,
        Clockwise = 2,
        CounterClockwise = 1
    }
}
