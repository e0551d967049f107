/*
 * Returns the dashboard URL tiles as a sequence of DashboardUrlTile, synchronously and without any
 * input.
 */
namespace VelbeVik.Services.DashboardDynamicTiles
{
    using System.Collections.Generic;
    using SubViews.DashboardDynamicTiles;

    public interface IDashboardUrlTileService
    {
        IEnumerable<DashboardUrlTile> GetDashboardUrlTiles();
    }
}
