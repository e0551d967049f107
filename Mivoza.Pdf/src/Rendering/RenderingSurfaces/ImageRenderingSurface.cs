using System.ComponentModel;

using System.IO;



using Mivoza.Pdf.Content;

using Mivoza.Pdf.Graphics;

using Mivoza.Pdf.Rendering.Core.PixelProviders;



namespace Mivoza.Pdf.Rendering.RenderingSurfaces

{

/// <summary>

/// Rendering surface for pixel provider.

/// </summary>

[EditorBrowsable(EditorBrowsableState.Never)]

public class ImageRenderingSurface : PdfRenderingSurface

{

/// <summary>

/// Represents rendering surface backed by image pixel provider.

/// </summary>

/// <param name="image">Image instance to provide data.</param>

/// <param name="isMask">Indicates whether image is a mask.</param>

[EditorBrowsableAttribute(EditorBrowsableState.Never)]

public ImageRenderingSurface(PdfVisualImage image, bool isMask)

{

this.isMask = isMask;



// ICC spaces are replaced below by their alternate space, so channel counts come from a plain
// colour space.
this.colorSpace = image.ColorSpace;



if (image.ColorSpace != null)

{

if (image.ColorSpace.Type == PdfColorSpaceType.Icc)

{

this.colorSpace = (image.ColorSpace as PdfIccColorSpace).AlternateColorSpace;

}

}



this.width = image.Width;

this.height = image.Height;



// With no colour space one channel is assumed; 1 is also what CreateCompatibleSurface checks for
// single-channel surfaces.
this.channelCount = (this.colorSpace != null) ? colorSpace.ColorComponentCount : 1;



if (!isMask)

{

// Non-mask images get an extra channel for alpha; RGB gives 4.
this.channelCount++;

}



this.interpolate = image.Interpolate;



this.pixelProvider = PixelProvider.Create(image, isMask);

}



private bool isMask;



private PixelProvider pixelProvider;



private bool interpolate;



// Properties...

[EditorBrowsableAttribute(EditorBrowsableState.Never)]

public PixelProvider PixelProvider

{

get

{

return pixelProvider;

}

}



[EditorBrowsableAttribute(EditorBrowsableState.Never)]

public bool Interpolate

{

get

{

return interpolate;

}

}



// Methods...

internal void Scale(int factor)

{

// Replaces the provider's image, so width and height must be read again from the scaled image.
this.pixelProvider.Image = this.pixelProvider.Image.ScaleByFactor(factor);



this.width = this.pixelProvider.Image.Width;

this.height = this.pixelProvider.Image.Height;

}



internal override PdfRenderingSurface CreateInstance()

{

// Builds from the current image, so a surface scaled earlier clones at its scaled size.
return new ImageRenderingSurface(this.pixelProvider.Image, isMask);

}



/// <summary>

/// Return compatible surface with given width and height.

/// </summary>

/// <param name="x">X position of created surface in PDF coordinates.</param>

/// <param name="y">Y position of created surface in PDF coordinates.</param>

/// <param name="width">Width of surface.</param>

/// <param name="height">Height of surface.</param>

/// <param name="copyData">Indicated whether copy data from source surface.</param>

/// <returns>Empty compatible surface.</returns>

[EditorBrowsableAttribute(EditorBrowsableState.Never)]

public override PdfRenderingSurface CreateCompatibleSurface(int x, int y, int width, int height, bool copyData)

{

// Single-channel and colourless images get a one-channel surface, and indexed images a two-channel
// one; the copyData flag is not used here.
if ((this.colorSpace == null) || (channelCount == 1))

{

return new SingleChannelRenderingSurface(x, y, width, height);

}

else if (this.colorSpace.Type == PdfColorSpaceType.Indexed)

{

return new NChannelRenderingSurface(x, y, width, height, 2);

}

else

{

return new PdfArgbIntRenderingSurface(x, y, width, height);

}

}



/// <summary>

/// Gets color of specified pixel.

/// </summary>

/// <param name="x">Horizontal coordinate.</param>

/// <param name="y">Vertical coordinates.</param>

/// <param name="color">Color components byte array.</param>

/// <param name="colorOffset">Starting index in array.</param>

[EditorBrowsableAttribute(EditorBrowsableState.Never)]

public override int GetPixel(int x, int y, byte[] color, int colorOffset)

{

this.pixelProvider.GetPixel(x, y, color, colorOffset);



// Returns the channel count, so callers know how many bytes were written at colorOffset.
return channelCount;

}



/// <summary>

/// Gets span of colors.

/// </summary>

/// <param name="x">Horizontal coordinate of span to copy.</param>

/// <param name="y">Vertical coordinates of span to copy.</param>

/// <param name="width">Width of span.</param>

/// <param name="span">Color components byte array.</param>

/// <param name="spanOffset">Starting index in array.</param>

[EditorBrowsableAttribute(EditorBrowsableState.Never)]

public override void GetSpan(int x, int y, int width, byte[] span, int spanOffset)

{

this.pixelProvider.GetPixels(x, y, width, span, spanOffset);

}



internal override void WriteTo(Stream stream)

{

this.pixelProvider.Image.ImageStream.WriteTo(stream);

}



/// <summary>

/// Returns copy of this instance.

/// </summary>

[EditorBrowsableAttribute(EditorBrowsableState.Never)]

public ImageRenderingSurface Copy()

{

// The new surface is built on a new image object made from the current one, so scaling the copy
// later does not replace this surface's image.
PdfVisualImage image = new PdfVisualImage(this.pixelProvider.Image);

return new ImageRenderingSurface(image, this.pixelProvider.IsMask);

}

}

}
