namespace DRAVEVIO.DRASALIN.CommunicationModel.Enum
{
    /// <summary>
    /// Values of a portfolio's dirty field: 0 is unchanged, anything else changed since the last
    /// synchronisation.
    /// </summary>
    public enum DirtyFlag
    {
        NotModified = 0,
        Modified = 1
    }
}
