/*
 * Returns, as a string, the SVG file for a given cid.
 */
using VelbeVik.Services.Base.Repository;

namespace VelbeVik.Services.SvgIcons
{
    public interface ISvgIconService
    {
        string GetSvgFile(string cid);
    }
}
