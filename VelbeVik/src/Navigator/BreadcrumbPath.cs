/*
 * Wraps a sequence of path chunks, keeping the caller's sequence itself rather than a copy.
 */
using System.Collections.Generic;

namespace VelbeVik.Navigator
{
    public class BreadcrumbPath
    {


        public BreadcrumbPath(IEnumerable<string> chunks) {
            Chunks = chunks;
        }

        public IEnumerable<string> Chunks { get; private set; }
    }
}
