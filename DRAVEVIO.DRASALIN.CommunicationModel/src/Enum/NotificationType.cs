/*
 * The [Obsolete] attribute flags every reference to these eight notification kinds, which keep
 * fixed values 0 to 7.
 */
using System;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Enum
{
    [Obsolete]
    public enum NotificationType
    {
        NewUpdate = 0,
        Message = 1,
        UpdatedProduct = 2,
        NewProduct = 3,
        UpdatedDocument = 4,
        NewEvent = 5,
        NewNews = 6,
        NewLocalization = 7,
    }
}
