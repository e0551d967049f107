/*
 * Draws a linked list of render commands onto a pixel surface: RenderSurface draws a whole page
 * surface, and RenderTile draws a rectangle held in a caller's int array. Each entry point clears
 * its surface, creates the renderer on first use, calls Init with the scale, walks the nodes
 * through RenderNodes and then calls Release. RenderNodes scales each node's matrix by the same
 * factors given to Init and dispatches on the command. Image commands keep their scaled images and
 * inverse matrices in renderingCache, and Cancel stops the walk from another thread.
 */
namespace Mivoza.Pdf.Rendering

{
using System.Collections.Generic;

using System.ComponentModel;


using Mivoza.Pdf.Graphics;

using Mivoza.Pdf.Rendering.Core;

using Mivoza.Pdf.Rendering.Core.PixelProviders;

using Mivoza.Pdf.Rendering.RenderingSurfaces;



[EditorBrowsable(EditorBrowsableState.Never)]

public class PdfTileRenderer

{

/// <summary>
/// Holds two kinds of entries: a node maps to its scaled image, and that image maps to its inverse
/// matrix. For FillImageWithMask the image maps instead to an object[] of inverse matrix and scaled
/// mask. Pattern tile commands also receive this dictionary.
/// </summary>
private Dictionary<object, object> renderingCache;



/// <summary>
/// Volatile so a Cancel call from another thread is seen by the running loop. The flag is checked
/// once per node, so the command in progress still finishes. Nothing shown here resets it, so once
/// set, every later walk returns at its first node.
/// </summary>
private volatile bool isCancelled;



/// <summary>
/// Set through Renderer or created on the first render call; later calls reuse the same instance
/// and pass the new surface only to Init.
/// </summary>
private IGraphicRenderer renderer;



[EditorBrowsable(EditorBrowsableState.Never)]

public PdfTileRenderer()

{

renderingCache = new Dictionary<object, object>();

}



// Methods...

[EditorBrowsable(EditorBrowsableState.Never)]

public PdfTileRenderer(Dictionary<object, object> renderingCache)

{

// Stores the given dictionary itself, so instances built with the same dictionary share cached
// scaled images; every access in RenderNodes is wrapped in a lock on it.
this.renderingCache = renderingCache;

}



// Properties...

internal IGraphicRenderer Renderer

{

get { return renderer; }

// Assigning a renderer before rendering means RenderSurface and RenderTile skip creating their
// own.
set { renderer = value; }

}



/// <summary>

/// Renders rendering surface.

/// </summary>

/// <param name="rs">Rendering surface.</param>

/// <param name="surfaceBox">Bounding box of the page in PDF coordinates.</param>

/// <param name="settings">Renderer settings.</param>

/// <param name="renderList">List of rendering commands.</param>

/// <param name="rotation">Page rotation angle.</param>

[EditorBrowsable(EditorBrowsableState.Never)]

public void RenderSurface(PdfRenderingSurface rs, PdfStandardRectangle surfaceBox, PdfRendererSettings settings, PdfRenderList renderList, int rotation)

{

// The clear comes first so that areas no command covers keep the configured background.
rs.Clear(settings.BackgroundColor);



// Clipping is limited to the surface's own rectangle, from (X, Y) to (X + Width, Y + Height).
BoundingBox clipBox = rs.Bounds;



if (this.renderer == null)

{

this.renderer = new Mivoza.Pdf.Render.Pcl.ServerInvoker(rs, clipBox);

}



// Dividing DPI by 72 turns PDF points into pixels; for example, DpiX 144 gives a scale of 2.0.
// RenderNodes gets the same factors because it scales each node's matrix itself.
renderer.Init(rs, surfaceBox, rotation, settings.DpiX / 72d, settings.DpiY / 72d, true);

RenderNodes(renderList.SelectAssistant, settings.DpiX / 72d, settings.DpiY / 72d);

// Release still runs when a cancel makes RenderNodes return early.
renderer.Release();

}



/// <summary>

/// Renders tile rendering surface.

/// </summary>

/// <param name="tileSurface">Array of int values that compose tile rendering surface.</param>

/// <param name="surfaceBox">Bounding box of the page in PDF coordinates.</param>

/// <param name="x">X position of tile.</param>

/// <param name="y">Y position of tile.</param>

/// <param name="width">Width of tile.</param>

/// <param name="height">Height of tile.</param>

/// <param name="scale">Scale factor.</param>

/// <param name="renderList">List of rendering commands.</param>

[EditorBrowsableAttribute(EditorBrowsableState.Never)]

public void RenderTile(int[] tileSurface, PdfStandardRectangle surfaceBox, int x, int y, int width, int height, double scale, PdfRenderList renderList)

{

PdfArgbIntRenderingSurface tileRS = new PdfArgbIntRenderingSurface(tileSurface, x, y, width, height);

// The unchecked cast is needed because the literal is larger than int.MaxValue; with all bits set,
// the packed ARGB value is opaque white.
tileRS.Clear(unchecked((int)0xFFFFFFFF));

// Uses the tile's own coordinates; a tile at x 256, y 512 of size 256 by 256 gives the box (256,
// 512, 512, 768).
BoundingBox clipBox = new BoundingBox(x, y, x + width, y + height);

if (this.renderer == null)

{

this.renderer = new Mivoza.Pdf.Render.Pcl.ServerInvoker(tileRS, clipBox);

}



// Tiles are always set up with rotation 0 and the same scale on both axes.
renderer.Init(tileRS, surfaceBox, 0, scale, scale, true);

RenderNodes(renderList.SelectAssistant, scale, scale);

renderer.Release();

}



// Methods...

internal void Cancel()

{

isCancelled = true;

}



/// <summary>
/// Walks the chain through Next until it reaches null. A command with no matching case draws
/// nothing, and the walk moves on.
/// </summary>
private void RenderNodes(PdfRenderNode node, double scaleX, double scaleY)

{

while (node != null)

{

if (this.isCancelled)

{

return;

}



PdfMatrix tempMatrix = new PdfMatrix(node.RenderingMatrix);

// The scaled matrix is built in tempMatrix. For example, an identity matrix with TX 10 and TY 20
// at scales of 2 becomes M11 2, M22 2, TX 20, TY 40.
tempMatrix.M11 *= scaleX;

tempMatrix.M12 *= scaleX;

tempMatrix.M21 *= scaleY;

tempMatrix.M22 *= scaleY;

tempMatrix.TX *= scaleX;

tempMatrix.TY *= scaleY;



switch (node.Command)

{

case PdfRenderCommand.StrokePath:

Renderer.StrokePath(node, tempMatrix);

break;



case PdfRenderCommand.FillPath:

Renderer.FillPath(node, tempMatrix);

break;



case PdfRenderCommand.ClipPath:

Renderer.ClipPath(node, tempMatrix);

break;



case PdfRenderCommand.ClipStrokePath:

Renderer.ClipStrokePath(node, tempMatrix);

break;



case PdfRenderCommand.EndClip:

Renderer.ApplyClipPath();

break;



case PdfRenderCommand.FillShading:

Renderer.FillShading(node, tempMatrix);

break;



case PdfRenderCommand.FillImage:

object imageRef = null;

PdfMatrix imageInvMatrix = null;

// Locking the node stops two threads from scaling the same image at once; the cache itself is only
// read and written under its own lock.
lock (node)

{

bool imageCached;

lock (this.renderingCache)

{

imageCached = this.renderingCache.TryGetValue(node, out imageRef);

}

if (!imageCached)

{

imageInvMatrix = new PdfMatrix(tempMatrix);



// ScaleImage receives imageInvMatrix, which starts out equal to tempMatrix, and that same object
// is what gets stored under the scaled image.
imageRef = Renderer.ScaleImage(node, tempMatrix, imageInvMatrix);



lock (this.renderingCache)

{

this.renderingCache[node] = imageRef;

this.renderingCache[imageRef] = imageInvMatrix;

}

}



lock (this.renderingCache)

{

// Reading the inverse matrix back from the cache lets a hit and a miss continue the same way.
imageInvMatrix = (PdfMatrix)this.renderingCache[imageRef];

}

}



Renderer.RenderImage(node, (GraphicImage)imageRef, tempMatrix, imageInvMatrix);

break;



case PdfRenderCommand.ClipImageMask:

object maskRef = null;

PdfMatrix maskInvMatrix = null;

lock (node)

{

bool maskCached;

lock (this.renderingCache)

{

maskCached = this.renderingCache.TryGetValue(node, out maskRef);

}

if (!maskCached)

{

maskInvMatrix = new PdfMatrix(tempMatrix);



// Works like FillImage, but ScaleClipImageMask produces the scaled mask and its inverse matrix.
maskRef = Renderer.ScaleClipImageMask(node, tempMatrix, maskInvMatrix);



lock (this.renderingCache)

{

this.renderingCache[node] = maskRef;

this.renderingCache[maskRef] = maskInvMatrix;

}

}



lock (this.renderingCache)

{

maskInvMatrix = (PdfMatrix)this.renderingCache[maskRef];

}

}



Renderer.RenderClipImageMask(node, (GraphicImage)maskRef, tempMatrix, maskInvMatrix);

break;



case PdfRenderCommand.FillImageWithMask:

object imageMaskRef = null;

object maskMaskRef = null;

PdfMatrix imageMaskInvMatrix = null;

lock (node)

{

bool imageMaskCached;

lock (this.renderingCache)

{

imageMaskCached = this.renderingCache.TryGetValue(node, out imageMaskRef);

}

if (!imageMaskCached)

{

imageMaskInvMatrix = new PdfMatrix(tempMatrix);



imageMaskRef = Renderer.ScaleImage(node, tempMatrix, imageMaskInvMatrix);



PdfMatrix clipMaskInvMatrix = new PdfMatrix(tempMatrix);

// The node's display item is treated as a GraphicImage backed by an ImageRenderingSurface; its
// pixel provider's image supplies the mask.
ImageRenderingSurface isMask = ((node.DisplayItem as GraphicImage).Image as ImageRenderingSurface);

PdfRenderNode maskMaskedRenderNode = new PdfRenderNode(node);



// Builds a copy of the node that carries the mask as a ClipImageMask item, with isMask set to
// true, so the mask goes through the mask scaling path.
maskMaskedRenderNode.Command = PdfRenderCommand.ClipImageMask;

maskMaskedRenderNode.DisplayItem = new GraphicImage(new ImageRenderingSurface(isMask.PixelProvider.Image.Mask, true));



maskMaskRef = Renderer.ScaleClipImageMask(maskMaskedRenderNode, tempMatrix, clipMaskInvMatrix);



lock (this.renderingCache)

{

this.renderingCache[node] = imageMaskRef;

// The image and its mask are stored together, so one lookup under the image returns both.
this.renderingCache[imageMaskRef] = new object[] { imageMaskInvMatrix, maskMaskRef };

}

}



object[] arr;

lock (this.renderingCache)

{

arr = (object[])this.renderingCache[imageMaskRef];

}



// The array order is fixed by the write above: slot 0 is the inverse matrix and slot 1 is the
// scaled mask.
imageMaskInvMatrix = (PdfMatrix)arr[0];

maskMaskRef = arr[1];

}



Renderer.RenderImageWithMask(node, (GraphicImage)imageMaskRef, (GraphicImage)maskMaskRef, tempMatrix, imageMaskInvMatrix);

break;



case PdfRenderCommand.FillImageMask:

object imageMaskRef_2 = null;

PdfMatrix imageMaskInvMatrix_2 = null;

lock (node)

{

if (!this.renderingCache.TryGetValue(node, out imageMaskRef_2))

{

imageMaskInvMatrix_2 = new PdfMatrix(tempMatrix);



// Follows the same cache layout as FillImage, with ScaleImageMask building the scaled mask.
imageMaskRef_2 = Renderer.ScaleImageMask(node, tempMatrix, imageMaskInvMatrix_2);



lock (this.renderingCache)

{

this.renderingCache[node] = imageMaskRef_2;

this.renderingCache[imageMaskRef_2] = imageMaskInvMatrix_2;

}

}



imageMaskInvMatrix_2 = (PdfMatrix)this.renderingCache[imageMaskRef_2];

}



Renderer.RenderImageMask(node, (GraphicImage)imageMaskRef_2, tempMatrix, imageMaskInvMatrix_2);

break;



case PdfRenderCommand.BeginPatternTile:

Renderer.BeginPatternTile(node, tempMatrix);

break;



case PdfRenderCommand.EndPatternTile:

// Pattern rendering gets the shared cache so it can store and look up its own entries.
Renderer.EndPatternTile(node, this.renderingCache);

break;



case PdfRenderCommand.RenderPattern:

Renderer.RenderPattern(node, tempMatrix, this.renderingCache);

break;



case PdfRenderCommand.BeginSoftMask:

// Soft mask, group and Type 3 glyph commands receive the raw scale factors rather than the scaled
// matrix.
Renderer.BeginSoftMask(node, scaleX, scaleY);

break;



case PdfRenderCommand.EndSoftMask:

Renderer.EndSoftMask(node);

break;



case PdfRenderCommand.BeginTransparencyGroup:

Renderer.BeginTransparencyGroup(node, scaleX, scaleY);

break;



case PdfRenderCommand.EndTransparencyGroup:

Renderer.EndTransparencyGroup(node);

break;



case PdfRenderCommand.BeginGroup:

Renderer.BeginGroup(node, scaleX, scaleY);

break;



case PdfRenderCommand.EndGroup:

// Closing a group needs only the node's soft mask and blend mode.
Renderer.EndGroup(node.SoftMask, node.BlendMode);

break;



case PdfRenderCommand.BeginType3Glyph:

int res = Renderer.BeginType3Glyph(node, scaleX, scaleY);

break;



case PdfRenderCommand.EndType3Glyph:

Renderer.EndType3Glyph(node);

break;



case PdfRenderCommand.RenderType3Text:

Renderer.RenderType3Text(node, tempMatrix);

break;

}



// Moves to the next node after each command, including commands that have no case.
node = node.Next;

}

}



private void RenderPatternTiles(PdfRenderNode node, double scale)

{

System.Collections.Generic.Stack<bool> hmm = new System.Collections.Generic.Stack<bool>();

hmm.Push(false);



while (node != null)

{

if (this.isCancelled)

{

return;

}

if (node.Command == PdfRenderCommand.BeginPatternTile)

{

hmm.Push(true);

}



if (hmm.Peek())

{

PdfMatrix tempMatrix = new PdfMatrix(node.RenderingMatrix);

tempMatrix.M11 *= scale;

tempMatrix.M12 *= scale;

tempMatrix.M21 *= scale;

tempMatrix.M22 *= scale;

tempMatrix.TX *= scale;

tempMatrix.TY *= scale;



switch (node.Command)

{

case PdfRenderCommand.StrokePath:

Renderer.StrokePath(node, tempMatrix);

break;



case PdfRenderCommand.FillPath:

Renderer.FillPath(node, tempMatrix);

break;



case PdfRenderCommand.ClipPath:

Renderer.ClipPath(node, tempMatrix);

break;



case PdfRenderCommand.ClipStrokePath:

Renderer.ClipStrokePath(node, tempMatrix);

break;



case PdfRenderCommand.EndClip:

Renderer.ApplyClipPath();

break;



case PdfRenderCommand.FillShading:

Renderer.FillShading(node, tempMatrix);

break;



case PdfRenderCommand.FillImage:

Renderer.FillImage(node, tempMatrix);

break;



case PdfRenderCommand.ClipImageMask:

Renderer.ClipImageMask(node, tempMatrix);

break;



case PdfRenderCommand.FillImageWithMask:

Renderer.FillImageWithMask(node, tempMatrix);

break;



case PdfRenderCommand.FillImageMask:

Renderer.FillImageMask(node, tempMatrix);

break;



case PdfRenderCommand.BeginPatternTile:

Renderer.BeginPatternTile(node, tempMatrix);

break;



case PdfRenderCommand.EndPatternTile:

Renderer.EndPatternTile(node, this.renderingCache);

hmm.Pop();

break;



case PdfRenderCommand.RenderPattern:

Renderer.RenderPattern(node, tempMatrix, this.renderingCache);

break;



case PdfRenderCommand.BeginSoftMask:

Renderer.BeginSoftMask(node, scale, scale);

break;



case PdfRenderCommand.EndSoftMask:

Renderer.EndSoftMask(node);

break;



case PdfRenderCommand.BeginTransparencyGroup:

Renderer.BeginTransparencyGroup(node, scale, scale);

break;



case PdfRenderCommand.EndTransparencyGroup:

Renderer.EndTransparencyGroup(node);

break;



case PdfRenderCommand.BeginGroup:

Renderer.BeginGroup(node, scale, scale);

break;



case PdfRenderCommand.EndGroup:

Renderer.EndGroup(node.SoftMask, node.BlendMode);

break;



case PdfRenderCommand.BeginType3Glyph:

Renderer.BeginType3Glyph(node, scale, scale);

break;



case PdfRenderCommand.EndType3Glyph:

Renderer.EndType3Glyph(node);

break;



case PdfRenderCommand.RenderType3Text:

Renderer.RenderType3Text(node, tempMatrix);

break;

}

}
node = node.Next;
}
}
}
}
