namespace DRAVEVIO.DRASALIN.Common.Enums
{
    /// <summary>
    /// The numbers are returned as int by XmlConstants.GetBusinessStreamByKeyword, so changing them
    /// changes what callers receive.
    /// </summary>
    public enum BusinessStream
    {
        ElectrificationProducts=0,
        IndustryAutomation=1
    }
}
