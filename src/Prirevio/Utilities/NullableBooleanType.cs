namespace Prirevio.Utilities
{
    /// <summary>
    /// Null is its own member, so the default value 0 means True, not Null.
    /// </summary>
    public enum NullableBooleanType
    {
        True,
        False,
        Null
    }
}
