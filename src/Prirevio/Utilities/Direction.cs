namespace Prirevio.Utilities
{
    /// <summary>
    /// Three bands of nine: flat (0 to 8), above (+9) and below (+18), each starting with its
    /// centre and then the compass points clockwise from north.
    /// </summary>
    public enum Direction
    {
        None = 0,
        North = 1,
        NorthEast = 2,
        East = 3,
        SouthEast = 4,
        South = 5,
        SouthWest = 6,
        West = 7,
        NorthWest = 8,

        AboveCenter = 9,
        NorthAbove = 10,
        NorthEastAbove = 11,
        EastAbove = 12,
        SouthEastAbove = 13,
        SouthAbove = 14,
        SouthWestAbove = 15,
        WestAbove = 16,
        NorthWestAbove = 17,

        BelowCenter = 18,
        NorthBelow = 19,
        NorthEastBelow = 20,
        EastBelow = 21,
        SouthEastBelow = 22,
        SouthBelow = 23,
        SouthWestBelow = 24,
        WestBelow = 25,
        NorthWestBelow = 26
    }
}
