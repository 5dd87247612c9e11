namespace Prirevio.Utilities
{
    /// <summary>
    /// A direction relative to a facing, numbered as Direction (Forward is North, Right is East).
    /// </summary>
    public enum RelativeDirection
    {
        None = 0,
        Forward = 1,
        ForwardRight = 2,
        Right = 3,
        BackRight = 4,
        Back = 5,
        BackLeft = 6,
        Left = 7,
        ForwardLeft = 8,

        AboveCenter = 9,
        ForwardAbove = 10,
        ForwardRightAbove = 11,
        RightAbove = 12,
        BackRightAbove = 13,
        BackAbove = 14,
        BackLeftAbove = 15,
        LeftAbove = 16,
        ForwardLeftAbove = 17,

        BelowCenter = 18,
        ForwardBelow = 19,
        ForwardRightBelow = 20,
        RightBelow = 21,
        BackRightBelow = 22,
        BackBelow = 23,
        BackLeftBelow = 24,
        LeftBelow = 25,
        ForwardLeftBelow = 26
    }
}
