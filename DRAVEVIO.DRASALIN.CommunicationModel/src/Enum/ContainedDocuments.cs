/*
 * Flags enum where each member is a distinct bit, so values combine with OR, e.g. Catalogues |
 * Videos = 2 | 8 = 10.
 */
using System;
namespace DRAVEVIO.DRASALIN.CommunicationModel.Enum
{
    [Flags]
    public enum ContainedDocuments
    {
        None = 1 << 0,
        Catalogues = 1 << 1,
        Brochures = 1 << 2,
        Videos = 1 << 3,
        CaseStudies = 1 << 4,
        MoreRest = 1 << 5,
        Internal = 1 << 6,
    };
}
