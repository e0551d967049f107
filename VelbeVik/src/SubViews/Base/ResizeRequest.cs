/*
 * Pairs an animation length with a factory for the resize task to await.
 */
using System;
using System.Threading.Tasks;

namespace VelbeVik.SubViews.Base
{
    public class ResizeRequest
    {
        public uint AnimationLength { get; set; }

        public Func<Task> CreateResizeTaskFunc { get; set; }
    }
}
