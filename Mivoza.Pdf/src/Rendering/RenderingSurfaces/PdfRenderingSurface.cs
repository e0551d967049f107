using System.ComponentModel;

using System.IO;



using Mivoza.Pdf.Graphics;

using Mivoza.Pdf.Rendering.Core; // BoundingBox

using Mivoza.Pdf.Render.Pcl;

namespace Mivoza.Pdf.Rendering.RenderingSurfaces

{

/// <summary>

/// Represents abstract class of PDF rendering surface.

/// </summary>

public abstract partial class PdfRenderingSurface

{

/// <summary>

/// Surface type.

/// </summary>

protected PdfRenderingSurfaceType type;



/// <summary>

/// X position of surface in PDF coordinates.

/// </summary>

protected int x;



/// <summary>

/// Y position of surface in PDF coordinates.

/// </summary>

protected int y;



/// <summary>

/// Width of surface in PDF coordinates.

/// </summary>

internal int width;



/// <summary>

/// Height of surface in PDF coordinates.

/// </summary>

internal int height;



/// <summary>

/// Count of color components plus alpha channel if any.

/// </summary>

protected int channelCount;



/// <summary>

/// Raw byte array containing bitmap data.

/// </summary>

protected object rawBitmap;



/// <summary>

/// Color space of surface.

/// </summary>

protected PdfColorSpace colorSpace;



/// <summary>

/// Indicated whether surface has alpha channel.

/// </summary>

protected bool hasAlphaChannel;



/// <summary>
/// Transparency-group state; ShallowClone copies it along with the geometry.
/// </summary>
private bool isIsolated;



private bool isKnockout;



private double alpha;



// Methods...

/// <summary>

/// Initializes new instance of PdfRenderingSurface class.

/// </summary>

protected PdfRenderingSurface()

{

}



/// <summary>

/// Surface type.

/// </summary>

public PdfRenderingSurfaceType Type

{

get

{

return type;

}

}



/// <summary>

/// X position of surface in PDF coordinates.

/// </summary>

[EditorBrowsableAttribute(EditorBrowsableState.Never)]

public int X

{

get

{

return x;

}



set

{

x = value;

}

}



/// <summary>

/// Y position of surface in PDF coordinates.

/// </summary>

[EditorBrowsableAttribute(EditorBrowsableState.Never)]

public int Y

{

get

{

return y;

}



set

{

y = value;

}

}



/// <summary>

/// Width of rendering surface.

/// </summary>

public int Width

{

get

{

return this.width;

}

}



/// <summary>

/// Height of rendering surface.

/// </summary>

public int Height

{

get

{

return this.height;

}

}



/// <summary>

/// Count of color components plus alpha channel if any.

/// </summary>

[EditorBrowsableAttribute(EditorBrowsableState.Never)]

public virtual int ChannelCount

{

get

{

return channelCount;

}



internal set

{

channelCount = value;

}

}



/// <summary>

/// Bounding box of rendering surface.

/// </summary>

[EditorBrowsableAttribute(EditorBrowsableState.Never)]

public Mivoza.Pdf.Rendering.Core.BoundingBox Bounds

{

get

{

// Right and bottom edges are x + width and y + height; a 100 by 50 surface at (10, 20) gives (10,
// 20, 110, 70).
return new Mivoza.Pdf.Rendering.Core.BoundingBox(x, y, x + this.width, y + this.height);

}

}



/// <summary>

/// Color space of surface.

/// </summary>

[EditorBrowsableAttribute(EditorBrowsableState.Never)]

public virtual PdfColorSpace ColorSpace

{

get

{

return colorSpace;

}

}



internal bool HasAlphaChannel

{

get

{

return this.hasAlphaChannel;

}

}



/// <summary>

/// Gets or sets a value indicating whether group is isolated.

/// </summary>

[EditorBrowsableAttribute(EditorBrowsableState.Never)]

public bool IsIsolated

{

get

{

return isIsolated;

}

set

{

isIsolated = value;

}

}



/// <summary>

/// Gets or sets a value indicating whether group is knockout.

/// </summary>

[EditorBrowsableAttribute(EditorBrowsableState.Never)]

public bool IsKnockout

{

get

{

return isKnockout;

}

set

{

isKnockout = value;

}

}



/// <summary>

/// Gets or sets group alpha.

/// </summary>

[EditorBrowsableAttribute(EditorBrowsableState.Never)]

public double Alpha

{

get

{

return alpha;

}

set

{

alpha = value;

}

}



/// <summary>

/// Sets surface width and height.

/// </summary>

[EditorBrowsableAttribute(EditorBrowsableState.Never)]

public void SetSize(int width, int height)

{

// Always places the surface at the origin; the base SetBounds does nothing, so only subclasses
// that override it change size.
SetBounds(0, 0, width, height);

}



internal virtual void SetBounds(int x, int y, int width, int height)

{

}



internal virtual void ReleaseResources()

{

}



/// <summary>

/// Returns shallow clone of the surface.

/// </summary>

[EditorBrowsableAttribute(EditorBrowsableState.Never)]

public PdfRenderingSurface ShallowClone()

{

// The subclass builds the new instance; all shared fields are then overwritten with this surface's
// values, so the new surface's geometry and flags match this one.
PdfRenderingSurface res = CreateInstance();



res.x = x;

res.y = y;

res.width = this.width;

res.height = this.height;

res.type = type;

res.channelCount = channelCount;

res.colorSpace = colorSpace;

res.hasAlphaChannel = hasAlphaChannel;

res.isIsolated = isIsolated;

res.isKnockout = isKnockout;

res.alpha = alpha;



return res;

}



/// <summary>

/// Return compatible surface with given width and height without any data.

/// </summary>

/// <param name="x">X position of created surface in PDF coordinates.</param>

/// <param name="y">Y position of created surface in PDF coordinates.</param>

/// <param name="width">Width of surface.</param>

/// <param name="height">Height of surface.</param>

[EditorBrowsableAttribute(EditorBrowsableState.Never)]

public PdfRenderingSurface CreateCompatibleSurface(int x, int y, int width, int height)

{

return CreateCompatibleSurface(x, y, width, height, false);

}



/// <summary>

/// Fills surface with the specified color.

/// </summary>

/// <param name="color">Packed 32-bit color.</param>

[EditorBrowsableAttribute(EditorBrowsableState.Never)]

public virtual void Clear(int color)

{

}



/// <summary>

/// Sets color to the specified pixel.

/// </summary>

/// <param name="x">Horizontal coordinate.</param>

/// <param name="y">Vertical coordinates.</param>

/// <param name="color">Color components splited to bytes.</param>

/// <param name="colorOffset">Starting index in reference.</param>

[EditorBrowsableAttribute(EditorBrowsableState.Never)]

public virtual void SetPixel(int x, int y, byte[] color, int colorOffset)

{

}



/// <summary>

/// Gets color of specified pixel.

/// </summary>

/// <param name="x">Horizontal coordinate.</param>

/// <param name="y">Vertical coordinates.</param>

/// <param name="color">Color components byte array.</param>

/// <param name="colorOffset">Starting index in array.</param>

[EditorBrowsableAttribute(EditorBrowsableState.Never)]

public virtual int GetPixel(int x, int y, byte[] color, int colorOffset)

{

// -1 means the base surface holds no pixels; overrides return the channel count.
return -1;

}



/// <summary>

/// Gets color of specified pixel in buffer.

/// </summary>

/// <param name="pixelIndex">1-dimensional array index.</param>

/// <param name="color">Color components byte array.</param>

/// <param name="colorOffset">Starting index in array.</param>

[EditorBrowsableAttribute(EditorBrowsableState.Never)]

public int GetNthPixel(int pixelIndex, byte[] color, int colorOffset)

{

// Turns a row-major index into coordinates; index 205 at width 100 gives x 5, y 2. A width of zero
// throws DivideByZeroException.
int x = pixelIndex % this.width;

int y = pixelIndex / this.width;



return GetPixel(x, y, color, colorOffset);

}



/// <summary>

/// Gets color of specified pixel in buffer.

/// </summary>

/// <param name="pixelIndex">1-dimensional array index.</param>

/// <param name="width">Width of span.</param>

/// <param name="color">Color components byte array.</param>

/// <param name="colorOffset">Starting index in array.</param>

[EditorBrowsableAttribute(EditorBrowsableState.Never)]

public void GetNthPixels(int pixelIndex, int width, byte[] color, int colorOffset)

{

// The span starts at the computed pixel and is read by GetSpan, so a span that wraps past the row
// end depends on that override.
int x = pixelIndex % this.width;

int y = pixelIndex / this.width;



GetSpan(x, y, width, color, colorOffset);

}



/// <summary>

/// Copies color of specified pixel in buffer.

/// </summary>

/// <param name="pixelIndex">1-dimensional array index.</param>

/// <param name="color">Color components splited to bytes.</param>

/// <param name="colorOffset">Starting index in reference.</param>

[EditorBrowsableAttribute(EditorBrowsableState.Never)]

public void SetNthPixel(int pixelIndex, byte[] color, int colorOffset)

{

int x = pixelIndex % this.width;

int y = pixelIndex / this.width;



SetPixel(x, y, color, colorOffset);

}



/// <summary>

/// Copies color of specified pixel in buffer.

/// </summary>

/// <param name="pixelIndex">1-dimensional array index.</param>

/// <param name="width">Width of span.</param>

/// <param name="color">Color components splited to bytes.</param>

/// <param name="colorOffset">Starting index in reference.</param>

[EditorBrowsableAttribute(EditorBrowsableState.Never)]

public void SetNthPixels(int pixelIndex, int width, byte[] color, int colorOffset)

{

int x = pixelIndex % this.width;

int y = pixelIndex / this.width;



SetSpan(x, y, width, color, colorOffset);

}



internal virtual void WriteTo(Stream stream)

{

}



internal virtual ActivityStream GetActivityStream()

{

return null;

}



internal virtual SolutionLayout GetSolutionLayout()

{

return null;

}

}

}
