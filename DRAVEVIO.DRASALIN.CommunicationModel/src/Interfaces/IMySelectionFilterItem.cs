/*
 * Contract for a filter item: a Guid identity, a predefined flag, a name, a container type, and a
 * read-only System.Type.
 */
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using System;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Interfaces
{
    public interface IMySelectionFilterItem
    {
        Guid Gid { get; set; }
        bool IsPredefined { get; set; }
        string Name { get; set; }
        PortfolioContainerType Type { get; set; }
        Type ModelType { get; }
    }
}
