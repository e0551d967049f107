/*
 * Read-only pair of page index and page size. Like any struct, its default value has both set to
 * zero.
 */
namespace VelbeVik.Services.Utilities.Http
{
    public struct DataPage
    {
        public DataPage(int pageIndex, int pageSize)
        {
            PageSize = pageSize;
            PageIndex = pageIndex;
        }

        public int PageSize { get; }

        public int PageIndex { get; }
    }
}
