/*
 * Defines the members shared by selection filter items: Gid, predefined flag, name, container
 * type, and a read-only ModelType that PortfolioContainerDto sets.
 */
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using System;

namespace DRAVEVIO.DRASALIN.CommunicationModel
{
    public interface IMySelectionFilterItemDto
    {
        Guid Gid { get; set; }
        bool IsPredefined { get; set; }
        string Name { get; set; }
        PortfolioContainerType Type { get; set; }
        Type ModelType { get; }
    }
}
