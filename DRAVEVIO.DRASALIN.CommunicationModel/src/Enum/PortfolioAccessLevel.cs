using System;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Enum
{
    /// <summary>
    /// Bits of PortfolioMeta.AccessLevel; 0 is public.
    /// </summary>
    [Flags]
    public enum PortfolioAccessLevel
    {
        Internal = 1,
        Private = 2
    }
}
