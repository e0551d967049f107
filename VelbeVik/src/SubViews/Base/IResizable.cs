/*
 * Exposes a single OnResize event whose event data is a ResizeRequest.
 */
using System;

namespace VelbeVik.SubViews.Base
{
    public interface IResizable
    {
        event EventHandler<ResizeRequest> OnResize;
    }
}
