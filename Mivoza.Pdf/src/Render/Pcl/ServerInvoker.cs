/*
 * Draws render nodes (paths, clips, shadings, images, image masks, pattern tiles, soft masks,
 * groups and Type 3 glyphs) onto raster surfaces for the IGraphicRenderer caller. Paths go through
 * one shared DiskResolver: it is reset to the current clip box, given the outline, and queried for
 * a pixel box. ComponentResolver.SearchAction then fills the covered pixels into the current
 * surface, or into a single-channel mask. Clip, group, soft-mask, pattern-tile and Type 3 glyph
 * methods push a DriveStack entry, save the current surface and clip box, and redirect drawing to
 * a new offscreen surface. The matching End or ApplyClipPath call pops that entry and composites
 * the offscreen result back through FormFactory. Begin and End calls must therefore nest in strict
 * last-in, first-out order, because they all share surface, clipBounds, clipStack and the
 * colorBuffer scratch array.
 */
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.Core.Fonts;
using Mivoza.Pdf.Rendering.RenderingSurfaces;
using System;
using System.Collections.Generic;

namespace Mivoza.Pdf.Render.Pcl
{
    /// <summary>
    /// One instance keeps the current target, clip box and clip stack between calls, so the result
    /// of each call depends on which Begin and Clip calls are still open on the stack.
    /// </summary>
    internal class ServerInvoker : IGraphicRenderer
    {
        /// <summary>
        /// Pixel box that rasterisation and painting are limited to. Each push replaces it with the
        /// box of the new offscreen surface, or with a narrower one, and the matching pop puts the
        /// saved box back.
        /// </summary>
        private BoundingBox clipBounds;
        /// <summary>
        /// A single rasterizer reused by every path method. Each use runs in the same order:
        /// ShowStream(clipBounds), then the outline call, then ReduceStub, after which ReduceConfig
        /// gives the box. Starting a second path before the first is consumed would overwrite its
        /// state.
        /// </summary>
        private DiskResolver rasterizer;
        /// <summary>
        /// Current drawing target. Push methods swap in offscreen surfaces and pop methods restore
        /// the saved one, so painting methods always write to whatever is on top.
        /// </summary>
        private PdfRenderingSurface surface;
        /// <summary>
        /// Each entry holds the state to restore: SavedClipBox is the saved clip box, SavedSurface
        /// the saved surface, and MaskSurface the optional single-channel mask used when
        /// compositing back.
        /// </summary>
        private Stack<DriveStack> clipStack;
        /// <summary>
        /// Scratch colour array shared by all painting methods and passed to FormFactory. The RGB
        /// conversion writes from index 0, index 3 then takes the alpha byte, and gray surfaces
        /// reuse indices 0 and 1 for gray and alpha. Its size is 4 * 4 * 1024 = 16384 bytes.
        /// </summary>
        private byte[] colorBuffer;
        /// <summary>
        /// Set only by Init and read only by FillPath, where it is one of the three conditions for
        /// the last SearchAction argument.
        /// </summary>
        private bool snapToGrid;

        /// <summary>
        /// The caller's bounds become the starting clip box. Later pushes swap in other boxes, and
        /// the matching pops bring this one back.
        /// </summary>
        internal ServerInvoker(PdfRenderingSurface renderingSurface, BoundingBox bounds)
        {
            this.rasterizer = new DiskResolver();
            this.surface = renderingSurface;
            // A new BoundingBox is built from the four coordinates, so the caller's object is not
            // the one this instance later holds in clipBounds.
            this.clipBounds = new BoundingBox(bounds.X1,
                bounds.Y1,
                bounds.X2,
                bounds.Y2);
            // Starts empty. Pops in ApplyClipPath and the End methods check Count first, so an
            // unmatched End does nothing to the stack instead of throwing.
            this.clipStack = new Stack<DriveStack>();
            this.colorBuffer = new byte[4 * 4 * 1024];
        }

        /// <summary>
        /// INTERNAL
        /// </summary>
        /// <param name="renderingSurface"></param>
        /// <param name="pageBox"></param>
        /// <param name="rotation"></param>
        /// <param name="sx"></param>
        /// <param name="sy"></param>
        /// <param name="snapRectanglesToGrid"></param>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void Init(PdfRenderingSurface renderingSurface, PdfStandardRectangle pageBox, int rotation, double sx, double sy, bool snapRectanglesToGrid)
        {
            // Of the arguments, only the snap flag is recorded here. The surface and bounds given
            // to the constructor stay in use.
            this.snapToGrid = snapRectanglesToGrid;
        }

        /// <summary>
        /// INTERNAL
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void Release()
        {
        }

        /// <summary>
        /// INTERNAL
        /// </summary>
        /// <param name="path"></param>
        /// <param name="gs"></param>
        /// <param name="renderingMatrix"></param>
        /// <param name="isStroke"></param>
        /// <returns></returns>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public double[] ComputePathBounds(GraphicPath path, PdfGraphicsState gs, PdfMatrix renderingMatrix, bool isStroke)
        {
            // Measures a path's pixel box without painting anything. It uses the same flattening
            // and width rules as StrokePath and FillPath, so the box matches what those would
            // cover.
            BoundingBox pathBox = null;

            // Scale factor of the rendering matrix. Flatness and the minimum stroke width below
            // are both divided by it, so they are measured in path units.
            double sx = PackageDesigner.GetScale(renderingMatrix);

            // Example: with sx = 2 the flattening tolerance is 0.15 in path units, which becomes
            // 0.3 after the matrix scales by 2.
            double flatness = 0.3 / sx;

            // Resets the rasterizer to the current clip box before the outline is added, as every
            // path method here does.
            this.rasterizer.ShowStream(this.clipBounds);
            if (isStroke)
            {
                // Widths that would come out under 0.3 after scaling are widened to 1 / sx, which
                // is exactly one unit after scaling. Example: LineWidth 0.1 with sx = 2 gives 0.2,
                // which is below 0.3, so the width becomes 0.5.
                double widthPixel = gs.LineWidth;
                if (widthPixel * sx < 0.3)
                {
                    widthPixel = 1 / sx;
                }

                // A non-null, non-empty dash array takes the dashed outline call PrintActivator.
                // Both a null array and an empty array take the solid outline call CopyAddin.
                if (gs.DashPattern != null)
                {
                    if (gs.DashPattern.Length > 0)
                        this.rasterizer.PrintActivator(path.Start, gs, renderingMatrix, flatness, widthPixel);
                    else
                        this.rasterizer.CopyAddin(path.Start, gs, renderingMatrix, flatness, widthPixel);
                }
                else
                    this.rasterizer.CopyAddin(path.Start, gs, renderingMatrix, flatness, widthPixel);
            }
            else
            {
                // Fills only add the path outline; no width or dash data is involved.
                this.rasterizer.AttachView(path.Start, renderingMatrix, flatness);
            }

            // ReduceStub must run before ReduceConfig is read, or the box would not reflect the
            // outline just added.
            this.rasterizer.ReduceStub();
            pathBox = this.rasterizer.ReduceConfig;

            // Returned as a plain array through BoundingBox.ToArray for the interface caller.
            return pathBox.ToArray();
        }

        /// <summary>
        /// INTERNAL
        /// </summary>
        /// <param name="node"></param>
        /// <param name="renderingMatrix"></param>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void StrokePath(PdfRenderNode node, PdfMatrix renderingMatrix)
        {
            // Same scale, flatness and minimum-width rules as ComputePathBounds. Here they are
            // also written back onto node.StrokeCtx, so the node keeps the flatness and matrix
            // used for this stroke.
            double sx = PackageDesigner.GetScale(renderingMatrix);

            double flatness = 0.3 / sx;

            double widthPixel = node.StrokeCtx.LineWidth;
            if (widthPixel * sx < 0.3)
            {
                widthPixel = 1 / sx;
            }

            node.StrokeCtx.Flatness = flatness;

            this.rasterizer.ShowStream(this.clipBounds);

            node.StrokeCtx.Ctm = renderingMatrix;

            // The StrokeContext is built after Flatness and Ctm are set on node.StrokeCtx, so the
            // values just written go into the copy handed to the rasterizer.
            StrokeContext sc = new StrokeContext(node.StrokeCtx);

            // Dashed strokes use AttachDevice and solid strokes use CloneNode. The display item is
            // cast to GraphicPath and its Start is passed.
            if (node.StrokeCtx.DashPattern != null && node.StrokeCtx.DashPattern.Length > 0)
                this.rasterizer.AttachDevice((node.DisplayItem as GraphicPath).Start, sc, renderingMatrix, flatness, widthPixel);
            else
                this.rasterizer.CloneNode((node.DisplayItem as GraphicPath).Start, sc, renderingMatrix, flatness, widthPixel);

            this.rasterizer.ReduceStub();

            BoundingBox pathBox = this.rasterizer.ReduceConfig;

            // The group opens with the unclipped path box. If there is no soft mask and the blend
            // mode is Normal or Compatible, BeginGroup pushes nothing.
            BeginGroup(pathBox.ToArray(), node.SoftMask, node.BlendMode);

            // Painting is limited to the part of the stroke inside the current clip. When the
            // result has X1 >= X2 nothing is painted, but EndGroup still runs to close the group
            // opened above.
            BoundingBox clippedBox = BoundingBox.Intersect(pathBox, this.clipBounds);

            if (clippedBox.X1 < clippedBox.X2)
            {
                // The node colour is converted to RGB at indices 0 to 2 of colorBuffer, and alpha
                // goes at index 3. Example: Alpha 0.5 gives (byte)127.5, which is 127.
                node.ColorSpace.ConvertToRgb(node.Color, 0, this.colorBuffer, 0);
                this.colorBuffer[3] = (byte)(node.Alpha * 255);

                // Gray byte surfaces and two-channel surfaces take the colour as gray followed by
                // alpha, so indices 0 and 1 are overwritten with those values.
                if (surface.Type == PdfRenderingSurfaceType.GrayscaleByte || surface.ChannelCount == 2)
                {
                    this.colorBuffer[0] = NodeStack.RgbToGray(this.colorBuffer, 0);
                    this.colorBuffer[1] = (byte)(node.Alpha * 255);
                }

                // The stroke outline is always filled with EvenOdd and no overprint flag, whatever
                // the node's fill flags are.
                ComponentResolver.SearchAction(this.rasterizer, PdfFillMode.EvenOdd, clippedBox, this.surface, this.colorBuffer, false);
            }

            EndGroup(node.SoftMask, node.BlendMode);
        }

        /// <summary>
        /// INTERNAL
        /// </summary>
        /// <param name="node"></param>
        /// <param name="renderingMatrix"></param>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void ClipStrokePath(PdfRenderNode node, PdfMatrix renderingMatrix)
        {
            // Builds the same stroke outline as StrokePath, but turns it into a clip: the covered
            // pixels go into a mask, and later drawing is redirected to an offscreen surface until
            // ApplyClipPath composites it back through that mask.
            double sx = PackageDesigner.GetScale(renderingMatrix);

            double flatness = 0.3 / sx;

            double widthPixel = node.StrokeCtx.LineWidth;
            if (widthPixel * sx < 0.3)
            {
                widthPixel = 1 / sx;
            }

            node.StrokeCtx.Flatness = flatness;

            this.rasterizer.ShowStream(this.clipBounds);

            node.StrokeCtx.Ctm = renderingMatrix;

            StrokeContext sc = new StrokeContext(node.StrokeCtx);

            if (node.StrokeCtx.DashPattern != null && node.StrokeCtx.DashPattern.Length > 0)
                this.rasterizer.AttachDevice((node.DisplayItem as GraphicPath).Start, sc, renderingMatrix, flatness, widthPixel);
            else
                this.rasterizer.CloneNode((node.DisplayItem as GraphicPath).Start, sc, renderingMatrix, flatness, widthPixel);

            this.rasterizer.ReduceStub();

            // The entry is pushed before the mask exists. Its fields are filled in below, and
            // ApplyClipPath later pops it.
            DriveStack ci = new DriveStack();
            this.clipStack.Push(ci);

            BoundingBox pathBox = this.rasterizer.ReduceConfig;
            // The clip is narrowed to the intersection with the current clip, so a nested clip can
            // never grow the drawable area.
            pathBox = BoundingBox.Intersect(pathBox, this.clipBounds);
            // The single-channel mask and the offscreen surface share the clipped box, so their
            // pixels line up when CompositeThroughMask combines them.
            ci.MaskSurface = new SingleChannelRenderingSurface(pathBox.X1,
                pathBox.Y1,
                pathBox.X2 - pathBox.X1,
                pathBox.Y2 - pathBox.Y1);

            PdfRenderingSurface ca = this.surface.CreateCompatibleSurface(pathBox.X1,
                pathBox.Y1,
                pathBox.X2 - pathBox.X1,
                pathBox.Y2 - pathBox.Y1);

            // The mask receives coverage only. A null colour buffer is passed and the target is
            // the mask, not the page surface.
            ComponentResolver.SearchAction(this.rasterizer, PdfFillMode.EvenOdd, pathBox, ci.MaskSurface, null, false);

            // The saved values are recorded only after the mask is built, because clipBounds and
            // surface must still point at the outer state while rasterising.
            ci.SavedClipBox = this.clipBounds;

            ci.SavedSurface = this.surface;

            this.clipBounds = pathBox;

            this.surface = ca;
        }

        /// <summary>
        /// INTERNAL
        /// </summary>
        /// <param name="node"></param>
        /// <param name="renderingMatrix"></param>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void FillPath(PdfRenderNode node, PdfMatrix renderingMatrix)
        {
            // Fills the path outline in the node's colour. Bit 0x2 of node.Flags selects EvenOdd
            // and bit 0x1 is read as overPrint.
            double sx = PackageDesigner.GetScale(renderingMatrix);

            double flatness = 0.3 / sx;

            this.rasterizer.ShowStream(this.clipBounds);
            this.rasterizer.AttachView((node.DisplayItem as GraphicPath).Start, renderingMatrix, flatness);
            this.rasterizer.ReduceStub();

            BoundingBox pathBox = this.rasterizer.ReduceConfig;
            // As in StrokePath, the group opens with the unclipped box, and EndGroup runs even
            // when nothing is painted.
            BeginGroup(pathBox.ToArray(), node.SoftMask, node.BlendMode);

            BoundingBox clippedBox = BoundingBox.Intersect(pathBox, this.clipBounds);
            if (clippedBox.X1 < clippedBox.X2)
            {
                bool overPrint = ((node.Flags & 0x1) == 0x1);
                // The last SearchAction argument is true only when the rasterizer reports
                // SearchControl, Init enabled snapping, and bit 0x1 is clear. Example: Flags = 0x3
                // makes opPrint false and selects EvenOdd.
                bool opPrint = this.rasterizer.SearchControl && this.snapToGrid && !overPrint;
                node.ColorSpace.ConvertToRgb(node.Color, 0, this.colorBuffer, 0);
                this.colorBuffer[3] = (byte)(node.Alpha * 255);

                if (surface.Type == PdfRenderingSurfaceType.GrayscaleByte || surface.ChannelCount == 2)
                {
                    this.colorBuffer[0] = NodeStack.RgbToGray(this.colorBuffer, 0);
                    this.colorBuffer[1] = (byte)(node.Alpha * 255);
                }

                // Bit 0x2 set means EvenOdd, otherwise Nonzero. Example: Flags = 0x2 gives
                // EvenOdd, and Flags = 0 gives Nonzero.
                PdfFillMode fillMode = ((node.Flags & 0x2) == 0x2 ? PdfFillMode.EvenOdd : PdfFillMode.Nonzero);
                ComponentResolver.SearchAction(this.rasterizer, fillMode, clippedBox, this.surface, this.colorBuffer, opPrint);
            }

            EndGroup(node.SoftMask, node.BlendMode);
        }

        /// <summary>
        /// INTERNAL
        /// </summary>
        /// <param name="node"></param>
        /// <param name="renderingMatrix"></param>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public void ClipPath(PdfRenderNode node, PdfMatrix renderingMatrix)
        {
            // Uses the fill outline of the path as a clip. Unlike ClipStrokePath, it can skip
            // building a mask, as handled below.
            double sx = PackageDesigner.GetScale(renderingMatrix);

            double flatness = 0.3 / sx;

            this.rasterizer.ShowStream(this.clipBounds);
            this.rasterizer.AttachView((node.DisplayItem as GraphicPath).Start, renderingMatrix, flatness);
            this.rasterizer.ReduceStub();

            DriveStack ci = new DriveStack();
            // The entry is pushed on every path, including the early return, so each ClipPath must
            // still be matched by one ApplyClipPath.
            this.clipStack.Push(ci);

            BoundingBox pathBox = this.rasterizer.ReduceConfig;
            pathBox = BoundingBox.Intersect(pathBox, this.clipBounds);

            // For an empty box, or when the rasterizer reports SearchControl, the clip only
            // narrows the box and no mask surface is built. ApplyClipPath then restores just the
            // bounds, since MaskSurface and SavedSurface stay null.
            if (pathBox.X1 == pathBox.X2 || this.rasterizer.SearchControl)
            {
                ci.SavedClipBox = this.clipBounds;
                this.clipBounds = pathBox;
                return;
            }

            // Only reached for a non-empty box that was not handled by the early return. The mask
            // and offscreen surface cover the clipped path box.
            ci.MaskSurface = new SingleChannelRenderingSurface(pathBox.X1,
                pathBox.Y1,
                pathBox.X2 - pathBox.X1,
                pathBox.Y2 - pathBox.Y1);

            // Unlike the other CreateCompatibleSurface calls here, this one passes an extra true
            // argument.
            PdfRenderingSurface ca = this.surface.CreateCompatibleSurface(pathBox.X1,
                pathBox.Y1,
                pathBox.X2 - pathBox.X1,
                pathBox.Y2 - pathBox.Y1,
                true);

            // The clip keeps the path's own fill rule, using the same 0x2 flag test as FillPath.
            PdfFillMode fillMode = ((node.Flags & 0x2) == 0x2 ? PdfFillMode.EvenOdd : PdfFillMode.Nonzero);
            ComponentResolver.SearchAction(this.rasterizer, fillMode, pathBox, ci.MaskSurface, null, false);

            ci.SavedClipBox = this.clipBounds;

            ci.SavedSurface = this.surface;

            // From here on, drawing goes to ca within pathBox until ApplyClipPath restores both
            // values.
            this.clipBounds = pathBox;

            this.surface = ca;
        }

        /// <summary>
        /// INTERNAL
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public void ApplyClipPath()
        {
            // Pops whichever entry is on top, so the caller must make sure that entry belongs to
            // the clip being ended. EndGroup also calls this to close a soft-mask entry.
            if (this.clipStack.Count > 0)
            {
                DriveStack ci = this.clipStack.Pop();

                // The saved clip box is restored even for entries that have no mask, such as the
                // bounds-only clips from ClipPath and the zero-box clips for empty image masks.
                this.clipBounds = ci.SavedClipBox;

                PdfRenderingSurface ms = ci.MaskSurface;
                PdfRenderingSurface ca = ci.SavedSurface;
                // Compositing needs both a mask and a saved surface. When either is null, surface
                // is left as it is, which fits bounds-only entries because they never replaced it.
                if (ms != null && ca != null)
                {
                    PdfRenderingSurface current = this.surface;
                    // The offscreen content in current is combined onto the saved surface ca
                    // through mask ms. The saved surface then becomes the target again.
                    FormFactory.CompositeThroughMask(ca, current, ms);

                    this.surface = ca;
                }
            }
        }

        /// <summary>
        /// INTERNAL
        /// </summary>
        /// <param name="node"></param>
        /// <param name="renderingMatrix"></param>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public void FillShading(PdfRenderNode node, PdfMatrix renderingMatrix)
        {
            // Paints a shading, limited to the intersection of its transformed bounds with the
            // clip. An empty intersection returns before any group or temporary surface is
            // created.
            GraphicShading gs = (node.DisplayItem as GraphicShading);
            BoundingBox ss = gs.GetBounds(renderingMatrix);
            BoundingBox cb = BoundingBox.Intersect(ss, this.clipBounds);
            if (cb.X1 == cb.X2)
            {
                return;
            }

            // Bit 0x4 of node.Flags decides whether this call opens and closes a group. BeginGroup
            // and EndGroup are always called as a pair under the same flag.
            bool isSoftMask = ((node.Flags & 0x4) == 0x4);
            if (isSoftMask)
            {
                BeginGroup(cb.ToArray(), node.SoftMask, node.BlendMode);
            }

            /// temporary surface used only if alpha is less than 1.0
            PdfRenderingSurface ts = surface;
            // With Alpha below 1, the shading is drawn at full strength onto a separate surface
            // the size of cb, and blended once afterwards. This keeps overlapping shading pixels
            // from each being blended separately.
            if (node.Alpha < 1)
            {
                ts = surface.CreateCompatibleSurface(cb.X1, cb.Y1, cb.X2 - cb.X1, cb.Y2 - cb.Y1);
            }

            // When the shading has a background, it is painted pixel by pixel before the shading
            // itself, using the shading's own colour space.
            if (gs.UseBackground)
            {
                gs.ColorSpace.ConvertToRgb(gs.Background, 0, this.colorBuffer, 0);
                // The background is fully opaque. After conversion to RGB its alpha byte goes at
                // index 3.
                this.colorBuffer[3] = 255;

                // Here the gray test checks ts, the surface actually being painted, which may be
                // the temporary surface rather than the page.
                if (ts.Type == PdfRenderingSurfaceType.GrayscaleByte || ts.ChannelCount == 2)
                {
                    this.colorBuffer[0] = NodeStack.RgbToGray(this.colorBuffer, 0);
                    this.colorBuffer[1] = 255;
                }

                // Loop over rows Y1 to Y2 - 1 and columns X1 to X2 - 1 of clipBounds. Example: a
                // box from (0,0) to (3,2) sets 6 pixels.
                for (int j = this.clipBounds.Y1; j < this.clipBounds.Y2; j++)
                {
                    for (int i = this.clipBounds.X1; i < this.clipBounds.X2; i++)
                    {
                        ts.SetPixel(i, j, this.colorBuffer, 0);
                    }
                }
            }

            // The shading itself is drawn onto ts within cb.
            ReferenceStream.ConnectSelection(gs, renderingMatrix, ts, cb);

            if (node.Alpha < 1)
            {
                // Blends the temporary surface onto the target at the node alpha. Example: Alpha
                // 0.5 gives (int)127.5, which is 127.
                FormFactory.CompositeSurface(this.surface, ts, (int)(node.Alpha * 255), this.colorBuffer);
            }

            if (isSoftMask)
            {
                EndGroup(node.SoftMask, node.BlendMode);
            }
        }

        /// <summary>
        /// INTERNAL
        /// </summary>
        /// <param name="node"></param>
        /// <param name="renderingMatrix"></param>
        /// <param name="imageMatrix"></param>
        /// <returns></returns>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public GraphicImage ScaleImage(PdfRenderNode node, PdfMatrix renderingMatrix, PdfMatrix imageMatrix)
        {
            // Prepares an image for RenderImage. It converts colour space and, when the image is
            // larger than its device size in both directions, resamples it down. A zero-size image
            // returns null.
            GraphicImage gImg = (node.DisplayItem as GraphicImage);
            if (gImg.Image.width == 0 || gImg.Image.height == 0)
            {
                return null;
            }

            // Later steps work on the result of Copy(), so ConvertToColorSpace and TransformImage
            // are applied to that object rather than to the node's own image.
            gImg = new GraphicImage((gImg.Image as ImageRenderingSurface).Copy());

            PdfMatrix ctmImage = imageMatrix;
            PdfColorSpace imageSurfaceColorSpace = gImg.Image.ColorSpace;
            bool bitmapPattern = false;
            // Pattern images skip the first colour conversion, so they keep their pixels through
            // the resampling.
            if (imageSurfaceColorSpace.Type == PdfColorSpaceType.Pattern)
            {
                bitmapPattern = true;
            }

            if ((this.surface.ColorSpace.Type != imageSurfaceColorSpace.Type) && !bitmapPattern)
            {
                gImg.ConvertToColorSpace(this.surface.ColorSpace);
                imageSurfaceColorSpace = gImg.Image.ColorSpace;
            }

            // sw and sh are the lengths of the matrix's two row vectors, truncated to int, giving
            // the image's device width and height. Example: M11 = 300 and M12 = 400 give sw = 500.
            int sw = (int)Math.Sqrt(ctmImage.M11 * ctmImage.M11 + ctmImage.M12 * ctmImage.M12);
            int sh = (int)Math.Sqrt(ctmImage.M21 * ctmImage.M21 + ctmImage.M22 * ctmImage.M22);

            // Resampling happens only when both device sizes are smaller than the source. Example:
            // a 1000×800 image at sw = 250 and sh = 200 becomes 250×200. At sw = 250 and sh = 900
            // it is left as is.
            if (sw < gImg.Image.width)
            {
                if (sh < gImg.Image.height)
                {
                    // The clamp keeps a nonzero target size when the image spans less than one
                    // device pixel, because the int truncation can produce 0.
                    if (sw < 1)
                    {
                        sw = 1;
                    }
                    if (sh < 1)
                    {
                        sh = 1;
                    }

                    BoundingBox bounds = this.surface.Bounds;

                    gImg = gImg.TransformImage(ctmImage, bounds.X1, bounds.Y1, sw, sh);
                }
            }

            // Second check after resampling. An image whose colour space still differs is
            // converted, except in one case: a pattern image going onto a gray surface is left as
            // it is.
            if (imageSurfaceColorSpace.Type != this.surface.ColorSpace.Type)
            {
                if (imageSurfaceColorSpace.Type != PdfColorSpaceType.Pattern || this.surface.ColorSpace.Type != PdfColorSpaceType.Gray)
                {
                    gImg.ConvertToColorSpace(this.surface.ColorSpace);
                }
            }

            return gImg;
        }

        /// <summary>
        /// INTERNAL
        /// </summary>
        /// <param name="node"></param>
        /// <param name="img"></param>
        /// <param name="renderingMatrix"></param>
        /// <param name="imageMatrix"></param>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public void RenderImage(PdfRenderNode node, GraphicImage img, PdfMatrix renderingMatrix, PdfMatrix imageMatrix)
        {
            // The group box is the unit square mapped through renderingMatrix, which is the
            // image's footprint on the page.
            double[] bbox = renderingMatrix.TransformRectangle(0, 0, 1, 1);
            BeginGroup(bbox, node.SoftMask, node.BlendMode);

            // Draws the prepared image with imageMatrix inside clipBounds. The colour buffer is
            // null, so the image's own colours are used, with the node alpha scaled to 0 to 255.
            MenuType.ReplaceFile(img, this.surface, this.clipBounds, imageMatrix, null, 0, (int)(node.Alpha * 255));

            EndGroup(node.SoftMask, node.BlendMode);
        }

        /// <summary>
        /// INTERNAL
        /// </summary>
        /// <param name="node"></param>
        /// <param name="renderingMatrix"></param>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public void FillImage(PdfRenderNode node, PdfMatrix renderingMatrix)
        {
            // Does the same work as ScaleImage followed by RenderImage, in one call. It takes the
            // node's own image and uses a copy of renderingMatrix instead of a separate image
            // matrix. A zero-size image returns before any group is opened.
            GraphicImage gImg = (node.DisplayItem as GraphicImage);
            if (gImg.Image.width == 0 || gImg.Image.height == 0)
            {
                return;
            }

            // A copy of the matrix is used, so nothing done here changes the caller's
            // renderingMatrix.
            PdfMatrix ctmImage = new PdfMatrix(renderingMatrix);
            PdfColorSpace imageSurfaceColorSpace = gImg.Image.ColorSpace;
            bool bitmapPattern = false;
            if (imageSurfaceColorSpace.Type == PdfColorSpaceType.Pattern)
            {
                bitmapPattern = true;
            }

            if ((this.surface.ColorSpace.Type != imageSurfaceColorSpace.Type) && !bitmapPattern)
            {
                gImg.ConvertToColorSpace(this.surface.ColorSpace);
                imageSurfaceColorSpace = gImg.Image.ColorSpace;
            }

            int sw = (int)Math.Sqrt(ctmImage.M11 * ctmImage.M11 + ctmImage.M12 * ctmImage.M12);
            int sh = (int)Math.Sqrt(ctmImage.M21 * ctmImage.M21 + ctmImage.M22 * ctmImage.M22);

            // Unlike ScaleImage, both size tests sit in one condition, with the same result:
            // resample only when both sizes are smaller.
            if (sw < gImg.Image.width && sh < gImg.Image.height)
            {
                if (sw < 1)
                {
                    sw = 1;
                }
                if (sh < 1)
                {
                    sh = 1;
                }

                BoundingBox bounds = this.surface.Bounds;

                gImg = gImg.TransformImage(ctmImage, bounds.X1, bounds.Y1, sw, sh);
            }

            if (imageSurfaceColorSpace.Type != this.surface.ColorSpace.Type)
            {
                if (imageSurfaceColorSpace.Type != PdfColorSpaceType.Pattern || this.surface.ColorSpace.Type != PdfColorSpaceType.Gray)
                {
                    gImg.ConvertToColorSpace(this.surface.ColorSpace);
                }
            }

            // The group opens only after the image is prepared, so a zero-size image never leaves
            // a group open.
            double[] bbox = renderingMatrix.TransformRectangle(0, 0, 1, 1);
            BeginGroup(bbox, node.SoftMask, node.BlendMode);

            // The image is drawn with ctmImage and not with the caller's matrix. ctmImage is a
            // copy of renderingMatrix with the same values.
            MenuType.ReplaceFile(gImg, this.surface, this.clipBounds, ctmImage, null, 0, (int)(node.Alpha * 255));

            EndGroup(node.SoftMask, node.BlendMode);
        }

        /// <summary>
        /// INTERNAL
        /// </summary>
        /// <param name="node"></param>
        /// <param name="renderingMatrix"></param>
        /// <param name="imageMatrix"></param>
        /// <returns></returns>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public GraphicImage ScaleClipImageMask(PdfRenderNode node, PdfMatrix renderingMatrix, PdfMatrix imageMatrix)
        {
            // Prepares a clip image mask for RenderClipImageMask. It works on the result of Copy()
            // and resamples using the same both-dimensions rule as ScaleImage, but does no colour
            // conversion.
            GraphicImage gImg = (node.DisplayItem as GraphicImage);
            if (gImg.Image.width == 0 || gImg.Image.height == 0)
            {
                return null;
            }

            // Works on the result of Copy(), so TransformImage below acts on that object rather
            // than on the node's own image.
            gImg = new GraphicImage((gImg.Image as ImageRenderingSurface).Copy());

            PdfMatrix ctmImage = imageMatrix;
            double[] pixelsBox = ctmImage.TransformRectangle(0, 0, 1, 1);
            BoundingBox imageBox = new BoundingBox(pixelsBox[0], pixelsBox[1], pixelsBox[2], pixelsBox[3]);
            imageBox = BoundingBox.Intersect(imageBox, this.clipBounds);

            int sw = (int)Math.Sqrt(ctmImage.M11 * ctmImage.M11 + ctmImage.M12 * ctmImage.M12);
            int sh = (int)Math.Sqrt(ctmImage.M21 * ctmImage.M21 + ctmImage.M22 * ctmImage.M22);

            // Same downsampling rule as ScaleImage: both device sizes must be smaller than the
            // source, and each is clamped to at least 1.
            if (sw < gImg.Image.width)
            {
                if (sh < gImg.Image.height)
                {
                    BoundingBox bounds = this.surface.Bounds;
                    if (sw < 1)
                    {
                        sw = 1;
                    }
                    if (sh < 1)
                    {
                        sh = 1;
                    }

                    gImg = gImg.TransformImage(ctmImage, bounds.X1, bounds.Y1, sw, sh);
                }
            }

            return gImg;
        }

        /// <summary>
        /// INTERNAL
        /// </summary>
        /// <param name="node"></param>
        /// <param name="imgMask"></param>
        /// <param name="renderingMatrix"></param>
        /// <param name="imageMatrix"></param>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public void RenderClipImageMask(PdfRenderNode node, GraphicImage imgMask, PdfMatrix renderingMatrix, PdfMatrix imageMatrix)
        {
            // The entry is always pushed, so each call must be matched by ApplyClipPath even when
            // imgMask is null.
            DriveStack ci = new DriveStack();
            this.clipStack.Push(ci);
            // A null mask, which ScaleClipImageMask returns for a zero-size image, makes the clip
            // box zero. Everything drawn until ApplyClipPath is then clipped away, and the pop
            // restores only the bounds.
            if (imgMask == null)
            {
                ci.SavedClipBox = this.clipBounds;
                ci.MaskSurface = null;
                ci.SavedSurface = null;
                this.clipBounds = new BoundingBox(0, 0, 0, 0);
                return;
            }

            double[] pixelsBox = imageMatrix.TransformRectangle(0, 0, 1, 1);

            BoundingBox imageBox = new BoundingBox(pixelsBox[0], pixelsBox[1], pixelsBox[2], pixelsBox[3]);
            // The mask area is the unit square mapped through imageMatrix, intersected with the
            // current clip.
            imageBox = BoundingBox.Intersect(imageBox, this.clipBounds);

            ci.MaskSurface = new SingleChannelRenderingSurface(imageBox.X1,
                imageBox.Y1,
                imageBox.X2 - imageBox.X1,
                imageBox.Y2 - imageBox.Y1);

            PdfRenderingSurface ca = this.surface.CreateCompatibleSurface(imageBox.X1,
                imageBox.Y1,
                imageBox.X2 - imageBox.X1,
                imageBox.Y2 - imageBox.Y1);

            // The mask image is drawn into the single-channel surface at full strength (255)
            // within that surface's own bounds, and its values become the clip coverage.
            MenuType.ReplaceFile(imgMask, ci.MaskSurface, ci.MaskSurface.Bounds, imageMatrix, null, 0, 255);

            ci.SavedClipBox = this.clipBounds;
            ci.SavedSurface = this.surface;
            this.clipBounds = imageBox;
            this.surface = ca;
        }

        /// <summary>
        /// INTERNAL
        /// </summary>
        /// <param name="node"></param>
        /// <param name="renderingMatrix"></param>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public void ClipImageMask(PdfRenderNode node, PdfMatrix renderingMatrix)
        {
            // Does the same work as ScaleClipImageMask followed by RenderClipImageMask, using a
            // copy of renderingMatrix, and pushes exactly one clip entry for ApplyClipPath to pop.
            GraphicImage gImg = (node.DisplayItem as GraphicImage);
            DriveStack ci = new DriveStack();
            // As in RenderClipImageMask, the push happens before the zero-size check, so an empty
            // mask still leaves an entry that clips everything.
            this.clipStack.Push(ci);

            if (gImg.Image.width == 0 || gImg.Image.height == 0)
            {
                ci.SavedClipBox = this.clipBounds;
                ci.MaskSurface = null;
                ci.SavedSurface = null;
                this.clipBounds = new BoundingBox(0, 0, 0, 0);
                return;
            }

            // A copy of renderingMatrix is used to place and resample the mask.
            PdfMatrix cmtImage = new PdfMatrix(renderingMatrix);

            double[] pixelsBox = cmtImage.TransformRectangle(0, 0, 1, 1);
            BoundingBox imageBox = new BoundingBox(pixelsBox[0], pixelsBox[1], pixelsBox[2], pixelsBox[3]);
            imageBox = BoundingBox.Intersect(imageBox, this.clipBounds);

            int sw = (int)Math.Sqrt(cmtImage.M11 * cmtImage.M11 + cmtImage.M12 * cmtImage.M12);
            int sh = (int)Math.Sqrt(cmtImage.M21 * cmtImage.M21 + cmtImage.M22 * cmtImage.M22);

            if (sw < gImg.Image.width)
            {
                if (sh < gImg.Image.height)
                {
                    BoundingBox bounds = this.surface.Bounds;
                    if (sw < 1)
                    {
                        sw = 1;
                    }
                    if (sh < 1)
                    {
                        sh = 1;
                    }

                    gImg = gImg.TransformImage(cmtImage, bounds.X1, bounds.Y1, sw, sh);
                }
            }

            // The mask and offscreen surfaces are built from the clipped box, which was computed
            // before resampling.
            ci.MaskSurface = new SingleChannelRenderingSurface(imageBox.X1,
                imageBox.Y1,
                imageBox.X2 - imageBox.X1,
                imageBox.Y2 - imageBox.Y1);

            PdfRenderingSurface ca = this.surface.CreateCompatibleSurface(imageBox.X1,
                imageBox.Y1,
                imageBox.X2 - imageBox.X1,
                imageBox.Y2 - imageBox.Y1);

            // The mask image is drawn into the mask surface at alpha 255, and later drawing is
            // redirected to ca.
            MenuType.ReplaceFile(gImg, ci.MaskSurface, ci.MaskSurface.Bounds, cmtImage, null, 0, 255);

            ci.SavedClipBox = this.clipBounds;
            ci.SavedSurface = this.surface;
            this.clipBounds = imageBox;
            this.surface = ca;
        }

        /// <summary>
        /// INTERNAL
        /// </summary>
        /// <param name="node"></param>
        /// <param name="image"></param>
        /// <param name="mask"></param>
        /// <param name="renderingMatrix"></param>
        /// <param name="imageMatrix"></param>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public void RenderImageWithMask(PdfRenderNode node, GraphicImage image, GraphicImage mask, PdfMatrix renderingMatrix, PdfMatrix imageMatrix)
        {
            // Opens the group, pushes a clip from the mask, draws the image into the clip's
            // offscreen surface, then ApplyClipPath composites it through the mask before the
            // group closes. This order keeps the clip entry on top of any group entries.
            double[] bbox = renderingMatrix.TransformRectangle(0, 0, 1, 1);
            BeginGroup(bbox, node.SoftMask, node.BlendMode);

            ImageRenderingSurface irs = ((node.DisplayItem as GraphicImage).Image as ImageRenderingSurface);

            // A copy of the node with Command set to ClipImageMask. Its display item wraps the
            // mask of the image's pixel provider, and it is passed to RenderClipImageMask together
            // with the prepared mask.
            PdfRenderNode maskNode = new PdfRenderNode(node);
            maskNode.Command = PdfRenderCommand.ClipImageMask;
            maskNode.DisplayItem = new GraphicImage(new ImageRenderingSurface(irs.PixelProvider.Image.Mask, true));
            // RenderClipImageMask pushes even for a null mask, so the ApplyClipPath call below
            // always has an entry to pop.
            RenderClipImageMask(maskNode, mask, renderingMatrix, imageMatrix);
            RenderImage(node, image, renderingMatrix, imageMatrix);
            ApplyClipPath();

            EndGroup(node.SoftMask, node.BlendMode);
        }

        /// <summary>
        /// INTERNAL
        /// </summary>
        /// <param name="node"></param>
        /// <param name="renderingMatrix"></param>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public void FillImageWithMask(PdfRenderNode node, PdfMatrix renderingMatrix)
        {
            // Same sequence as RenderImageWithMask, but each step reads the node's own image and
            // matrix instead of prepared images.
            double[] bbox = renderingMatrix.TransformRectangle(0, 0, 1, 1);
            BeginGroup(bbox, node.SoftMask, node.BlendMode);

            ImageRenderingSurface irs = (node.DisplayItem as GraphicImage).Image as ImageRenderingSurface;

            // ClipImageMask reads its image from the node's display item, so here the mask comes
            // from irs.PixelProvider.Image.Mask.
            PdfRenderNode maskNode = new PdfRenderNode(node);
            maskNode.Command = PdfRenderCommand.ClipImageMask;
            maskNode.DisplayItem = new GraphicImage(new ImageRenderingSurface(irs.PixelProvider.Image.Mask, true));
            ClipImageMask(maskNode, renderingMatrix);
            // FillImage opens and closes its own group inside the clip, so the clip entry stays on
            // top until ApplyClipPath pops it.
            FillImage(node, renderingMatrix);
            ApplyClipPath();

            EndGroup(node.SoftMask, node.BlendMode);
        }

        /// <summary>
        /// INTERNAL
        /// </summary>
        /// <param name="node"></param>
        /// <param name="renderingMatrix"></param>
        /// <param name="imageMatrix"></param>
        /// <returns></returns>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public GraphicImage ScaleImageMask(PdfRenderNode node, PdfMatrix renderingMatrix, PdfMatrix imageMatrix)
        {
            // Prepares a stencil image for RenderImageMask. It works on the result of Copy(),
            // resamples with the same both-dimensions rule, and does no colour conversion; a
            // zero-size image returns null.
            GraphicImage gImg = (node.DisplayItem as GraphicImage);
            if (gImg.Image.width == 0 || gImg.Image.height == 0)
            {
                return null;
            }

            gImg = new GraphicImage((gImg.Image as ImageRenderingSurface).Copy());

            PdfMatrix ctmImage = imageMatrix;

            double[] pixelsBox = ctmImage.TransformRectangle(0, 0, 1, 1);

            int sw = (int)Math.Sqrt(ctmImage.M11 * ctmImage.M11 + ctmImage.M12 * ctmImage.M12);
            int sh = (int)Math.Sqrt(ctmImage.M21 * ctmImage.M21 + ctmImage.M22 * ctmImage.M22);

            // Same rule as the other Scale methods: resample only when both device sizes are
            // smaller than the source, with each clamped to at least 1.
            if (sw < gImg.Image.width)
            {
                if (sh < gImg.Image.height)
                {
                    BoundingBox bounds = this.surface.Bounds;
                    if (sw < 1)
                    {
                        sw = 1;
                    }
                    if (sh < 1)
                    {
                        sh = 1;
                    }

                    gImg = gImg.TransformImage(ctmImage, bounds.X1, bounds.Y1, sw, sh);
                }
            }

            return gImg;
        }

        /// <summary>
        /// INTERNAL
        /// </summary>
        /// <param name="node"></param>
        /// <param name="img"></param>
        /// <param name="renderingMatrix"></param>
        /// <param name="imageMatrix"></param>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public void RenderImageMask(PdfRenderNode node, GraphicImage img, PdfMatrix renderingMatrix, PdfMatrix imageMatrix)
        {
            // A null image, which ScaleImageMask returns for zero size, draws nothing and opens no
            // group.
            if (img == null)
            {
                return;
            }

            // Unlike RenderImage, the group box comes from imageMatrix rather than
            // renderingMatrix.
            double[] bbox = imageMatrix.TransformRectangle(0, 0, 1, 1);
            BeginGroup(bbox, node.SoftMask, node.BlendMode);

            node.ColorSpace.ConvertToRgb(node.Color, 0, this.colorBuffer, 0);
            this.colorBuffer[3] = (byte)(node.Alpha * 255);

            // Unlike the path fills, the gray collapse here is triggered by a pattern colour space
            // on the surface, not by ChannelCount == 2.
            if (this.surface.Type == PdfRenderingSurfaceType.GrayscaleByte || this.surface.ColorSpace.Type == PdfColorSpaceType.Pattern)
            {
                this.colorBuffer[0] = NodeStack.RgbToGray(this.colorBuffer, 0);
                this.colorBuffer[1] = (byte)(node.Alpha * 255);
            }

            // The image acts as a stencil painted in the node colour, within clipBounds.
            MenuType.ReplaceFile(img, this.surface, this.clipBounds, imageMatrix, this.colorBuffer, 0, (int)(node.Alpha * 255));

            EndGroup(node.SoftMask, node.BlendMode);
        }

        /// <summary>
        /// INTERNAL
        /// </summary>
        /// <param name="node"></param>
        /// <param name="renderingMatrix"></param>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public void FillImageMask(PdfRenderNode node, PdfMatrix renderingMatrix)
        {
            // Does the same work as ScaleImageMask followed by RenderImageMask, using a copy of
            // renderingMatrix. The zero-size check runs before BeginGroup, so an empty image opens
            // no group.
            GraphicImage gImg = (node.DisplayItem as GraphicImage);
            if (gImg.Image.width == 0 || gImg.Image.height == 0)
            {
                return;
            }

            PdfMatrix ctmImage = new PdfMatrix(renderingMatrix);
            double[] bbox = ctmImage.TransformRectangle(0, 0, 1, 1);
            BeginGroup(bbox, node.SoftMask, node.BlendMode);

            int sw = (int)Math.Sqrt(ctmImage.M11 * ctmImage.M11 + ctmImage.M12 * ctmImage.M12);
            int sh = (int)Math.Sqrt(ctmImage.M21 * ctmImage.M21 + ctmImage.M22 * ctmImage.M22);
            // Same downsampling rule and clamp as the Scale methods.
            if (sw < gImg.Image.width)
            {
                if (sh < gImg.Image.height)
                {
                    BoundingBox bounds = this.surface.Bounds;
                    if (sw < 1)
                    {
                        sw = 1;
                    }
                    if (sh < 1)
                    {
                        sh = 1;
                    }

                    gImg = gImg.TransformImage(ctmImage, bounds.X1, bounds.Y1, sw, sh);
                }
            }

            // The stencil colour is prepared after resampling, with the same gray rules as
            // RenderImageMask.
            node.ColorSpace.ConvertToRgb(node.Color, 0, this.colorBuffer, 0);
            this.colorBuffer[3] = (byte)(node.Alpha * 255);

            if (this.surface.Type == PdfRenderingSurfaceType.GrayscaleByte || this.surface.ColorSpace.Type == PdfColorSpaceType.Pattern)
            {
                this.colorBuffer[0] = NodeStack.RgbToGray(this.colorBuffer, 0);
                this.colorBuffer[1] = (byte)(node.Alpha * 255);
            }

            // The image is painted as a stencil in the colour in colorBuffer, at the node alpha,
            // within clipBounds.
            MenuType.ReplaceFile(gImg, this.surface, this.clipBounds, ctmImage, this.colorBuffer, 0, (int)(node.Alpha * 255));

            EndGroup(node.SoftMask, node.BlendMode);
        }

        /// <summary>
        /// INTERNAL
        /// </summary>
        /// <param name="node"></param>
        /// <param name="renderingMatrix"></param>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public void BeginPatternTile(PdfRenderNode node, PdfMatrix renderingMatrix)
        {
            // Starts rendering one pattern cell. The pattern Bbox is mapped to pixels, and drawing
            // is redirected to a new surface of that size until EndPatternTile.
            GraphicPattern gp = (node.DisplayItem as GraphicPattern);
            double[] bb = gp.Bbox;
            bb = renderingMatrix.TransformRectangle(bb[0], bb[1], bb[2], bb[3]);

            DriveStack ci = new DriveStack();
            this.clipStack.Push(ci);

            // The tile box is not intersected with clipBounds, so the whole cell is drawn even
            // where it lies outside the current clip.
            BoundingBox tileBox = new BoundingBox(bb[0], bb[1], bb[2], bb[3]);
            PdfRenderingSurface ca = this.surface.CreateCompatibleSurface(tileBox.X1,
                tileBox.Y1,
                tileBox.X2 - tileBox.X1,
                tileBox.Y2 - tileBox.Y1);

            ci.SavedClipBox = this.clipBounds;
            ci.SavedSurface = this.surface;
            // The clip becomes the tile box itself, so the cell's content is limited to the cell.
            this.clipBounds = tileBox;
            this.surface = ca;
        }

        /// <summary>
        /// INTERNAL
        /// </summary>
        /// <param name="node"></param>
        /// <param name="renderingCache"></param>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public void EndPatternTile(PdfRenderNode node, Dictionary<object, object> renderingCache)
        {
            // Closes the pattern cell. The surface that received the drawing becomes the pattern's
            // tile, and the previous surface and clip are restored.
            GraphicPattern gp = (node.DisplayItem as GraphicPattern);

            PdfRenderingSurface ts = null;
            // With an empty stack, ts stays null, and null is what gets stored on the pattern and
            // in the cache below.
            if (this.clipStack.Count > 0)
            {
                DriveStack ci = this.clipStack.Pop();

                this.clipBounds = ci.SavedClipBox;
                // The tile is taken from surface before it is restored, because it is the
                // offscreen surface BeginPatternTile installed.
                ts = this.surface;
                if (ci.SavedSurface != null)
                {
                    this.surface = ci.SavedSurface;
                }
            }

            gp.Tile = ts;

            // The cache is keyed by the pattern object itself, and a later call for the same
            // pattern replaces the entry.
            renderingCache[gp] = ts;
        }

        /// <summary>
        /// INTERNAL
        /// </summary>
        /// <param name="node"></param>
        /// <param name="renderingMatrix"></param>
        /// <param name="renderingCache"></param>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public void RenderPattern(PdfRenderNode node, PdfMatrix renderingMatrix, Dictionary<object, object> renderingCache)
        {
            // Tiles the stored pattern cell over the area a path covers. Cells are stepped by
            // XStep and YStep in pattern space and composited onto the current surface within
            // clipBounds.
            object[] o = (node.DisplayItem as object[]);

            GraphicPath gp = (o[0] as GraphicPath);
            GraphicPattern pattern = (o[1] as GraphicPattern);

            PdfRenderingSurface ts = pattern.Tile;
            // A pattern whose tile was never finished by EndPatternTile paints nothing.
            if (ts == null) return;

            // Bit 0x8 of node.Flags makes the box cover the stroke, using line width and miter
            // limit, instead of the fill area.
            bool isStroke = ((node.Flags & 0x8) == 0x8);
            double[] bbox = BookmarkAttribute.SearchAction(gp.Start, node.CTM, node.StrokeCtx.LineWidth, node.StrokeCtx.MiterLimit, isStroke);
            PdfMatrix invMatrix = new PdfMatrix(pattern.Matrix);
            invMatrix.Invert();
            // The path box is mapped back into pattern space with the inverted pattern matrix, so
            // it can be divided by the step sizes.
            bbox = invMatrix.TransformRectangle(bbox[0], bbox[1], bbox[2], bbox[3]);
            // Cell index range: floor of the low edge and ceiling of the high edge, in step units.
            // Example: x from 5 to 23 with XStep 10 gives indices 0 to 3, and the loop draws cells
            // 0, 1 and 2.
            int mxMin = (int)Math.Floor(bbox[0] / pattern.XStep);
            int myMin = (int)Math.Floor(bbox[1] / pattern.YStep);
            int mxMax = (int)Math.Ceiling(bbox[2] / pattern.XStep);
            int myMax = (int)Math.Ceiling(bbox[3] / pattern.YStep);

            // Pattern-to-device matrix. Its translation is replaced by the tile surface's origin,
            // so cell offsets are measured from where the tile was rendered.
            PdfMatrix ctmS = new PdfMatrix(renderingMatrix);
            ctmS.Multiply(pattern.Matrix);
            /// translate
            ctmS.TX = ts.X;
            ctmS.TY = ts.Y;

            // A shallow clone lets X and Y be moved for each cell without moving pattern.Tile
            // itself.
            PdfRenderingSurface cts = ts.ShallowClone();

            int mx, my;
            PdfMatrix mctm;
            for (my = myMin; my < myMax; my++)
            {
                for (mx = mxMin; mx < mxMax; mx++)
                {
                    // Each cell's translation is its step offset combined with ctmS. The integer
                    // part becomes the clone's position, because the (int) casts truncate.
                    mctm = PdfMatrix.TranslatedMatrix(mx * pattern.XStep, my * pattern.YStep);
                    mctm.Multiply(ctmS, true);

                    cts.X = (int)mctm.TX;
                    cts.Y = (int)mctm.TY;

                    // Each cell is composited at full opacity (255), limited to the current clip.
                    FormFactory.CompositeSurfaceClipped(this.surface, cts, 255, this.clipBounds, this.colorBuffer);
                }
            }
        }

        /// <summary>
        /// INTERNAL
        /// </summary>
        /// <param name="node"></param>
        /// <param name="sx"></param>
        /// <param name="sy"></param>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public void BeginSoftMask(PdfRenderNode node, double sx, double sy)
        {

            // Starts drawing the content of a soft mask. The content goes to a two-channel
            // surface, and EndSoftMask turns it into a single-channel mask.
            object[] o = (node.DisplayItem as object[]);

            GraphicSoftMask maskInfo = (o[0] as GraphicSoftMask);
            double[] rect = (o[1] as double[]);

            // The rectangle is scaled by sx and sy into pixels, then intersected with the current
            // clip.
            rect = new double[] { rect[0] * sx, rect[1] * sy, rect[2] * sx, rect[3] * sy };

            BoundingBox cb = new BoundingBox(rect[0], rect[1], rect[2], rect[3]);
            cb = BoundingBox.Intersect(cb, this.clipBounds);
            PdfRenderingSurface ts = new NChannelRenderingSurface(cb.X1,
                cb.Y1,
                cb.X2 - cb.X1,
                cb.Y2 - cb.Y1,
                2);

            // A luminosity mask starts filled with the backdrop colour converted to gray. The
            // group's colour space is used, or gray when it has none.
            if (maskInfo.Luminosity)
            {
                /// fill mask surface with backdrop color
                PdfColorSpace csb = ((maskInfo.Mask.TransparencyGroup as PdfTransparencyGroup).ColorSpace);
                if (csb == null) csb = new PdfGrayColorSpace();

                double[] c = new double[1];
                NodeStack.ConvertColor(csb, maskInfo.BackdropColor, 0, new PdfGrayColorSpace(), c, 0);
                // Gray value in 0 to 1 scaled to a byte with rounding. Example: 0.5 gives
                // (int)128.0, which is 128.
                ts.Clear((int)(c[0] * 255 + 0.5));
            }

            DriveStack ci = new DriveStack();
            this.clipStack.Push(ci);

            // Drawing now goes to ts until EndSoftMask. Any entry pushed in between must be popped
            // first, because EndSoftMask reads surface as this two-channel surface.
            ci.SavedClipBox = this.clipBounds;
            ci.SavedSurface = this.surface;
            this.clipBounds = cb;
            this.surface = ts;
        }

        /// <summary>
        /// INTERNAL
        /// </summary>
        /// <param name="node"></param>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public void EndSoftMask(PdfRenderNode node)
        {
            // Turns the two-channel surface that BeginSoftMask installed into a single-channel
            // mask, applies the transfer function if there is one, and restores the saved surface
            // and clip.
            GraphicSoftMask maskInfo = (node.DisplayItem as GraphicSoftMask);
            NChannelRenderingSurface cs = null;

            if (this.clipStack.Count > 0)
            {
                DriveStack ci = this.clipStack.Pop();

                // Assumes the current surface is still the NChannelRenderingSurface that
                // BeginSoftMask installed.
                cs = this.surface as NChannelRenderingSurface;

                SingleChannelRenderingSurface mask = new SingleChannelRenderingSurface(cs.X, cs.Y, cs.Width, cs.Height);

                // Pixels are stored as byte pairs. Luminosity masks read the first byte of each
                // pair and alpha masks read the second. Example: pixel 3 reads byte 6 or byte 7.
                int ci1 = maskInfo.Luminosity ? 0 : 1;

                for (int i = 0; i < mask.Bitmap.Length; i++)
                {
                    mask.Bitmap[i] = cs.Bitmap[2 * i + ci1];
                }

                // Each byte is mapped to the range 0 to 1, passed through the function, and
                // rounded back to a byte. Example: 0 gives 0.0, and an output of 0.5 becomes
                // (byte)128.0, which is 128.
                if (maskInfo.TransferFunction != null)
                {
                    PdfFunctions.PdfFunction function = maskInfo.TransferFunction;

                    double[] input = new double[1];
                    double[] output;

                    for (int i = 0; i < mask.Bitmap.Length; i++)
                    {
                        input[0] = mask.Bitmap[i] / 255.0;
                        output = function.Calculate(input);
                        mask.Bitmap[i] = (byte)(output[0] * 255 + 0.5);
                    }
                }

                // The finished mask is stored on the mask object for BeginGroup to use as the
                // MaskSurface of later groups.
                maskInfo.SoftMaskSurface = mask;

                // Restored only after the mask is built, because the loops above read from the
                // surface being replaced.
                this.clipBounds = ci.SavedClipBox;
                this.surface = ci.SavedSurface;
            }
        }

        /// <summary>
        /// INTERNAL
        /// </summary>
        /// <param name="node"></param>
        /// <param name="sx"></param>
        /// <param name="sy"></param>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public void BeginGroup(PdfRenderNode node, double sx, double sy)
        {
            // The group's box is the node's display item, scaled by sx and sy in the overload
            // below.
            double[] _bbox = (node.DisplayItem as double[]);
            this.BeginGroup(_bbox, node.SoftMask, node.BlendMode, sx, sy);
        }

        /// <summary>
        /// INTERNAL
        /// </summary>
        /// <param name="bbox"></param>
        /// <param name="softMask"></param>
        /// <param name="blendMode"></param>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public void BeginGroup(double[] bbox, GraphicSoftMask softMask, PdfBlendMode blendMode)
        {
            // With a scale of 1, the box is used as given, in pixels.
            this.BeginGroup(bbox, softMask, blendMode, 1, 1);
        }

        /// <summary>
        /// INTERNAL
        /// </summary>
        /// <param name="bbox"></param>
        /// <param name="softMask"></param>
        /// <param name="blendMode"></param>
        /// <param name="sx"></param>
        /// <param name="sy"></param>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public void BeginGroup(double[] bbox, GraphicSoftMask softMask, PdfBlendMode blendMode, double sx, double sy)
        {
            // A soft mask pushes an entry that keeps the mask surface. Drawing goes to an
            // offscreen surface the size of the mask until EndGroup calls ApplyClipPath, which
            // composites through that mask.
            if (softMask != null)
            {
                DriveStack ci = new DriveStack();
                this.clipStack.Push(ci);

                ci.SavedClipBox = this.clipBounds;
                ci.MaskSurface = softMask.SoftMaskSurface;
                ci.SavedSurface = this.surface;
                // Needs a mask that EndSoftMask has already finished, because its SoftMaskSurface
                // supplies both the bounds and the coverage.
                BoundingBox bounds = softMask.SoftMaskSurface.Bounds;
                PdfRenderingSurface ca = this.surface.CreateCompatibleSurface(bounds.X1, bounds.Y1, bounds.X2 - bounds.X1, bounds.Y2 - bounds.Y1);
                this.clipBounds = bounds;
                this.surface = ca;
            }

            // Only blend modes other than Normal and Compatible push a second entry, above any
            // soft-mask entry. EndGroup pops them in reverse order.
            if (blendMode != PdfBlendMode.Normal)
            {
                if (blendMode != PdfBlendMode.Compatible)
                {
                    // The box is scaled into pixels but not intersected with clipBounds, so the
                    // blend surface covers the whole group.
                    bbox = new double[] { bbox[0] * sx, bbox[1] * sy, bbox[2] * sx, bbox[3] * sy };
                    BoundingBox cb = new BoundingBox(bbox[0], bbox[1], bbox[2], bbox[3]);

                    DriveStack ci = new DriveStack();
                    this.clipStack.Push(ci);
                    PdfRenderingSurface ca = this.surface.CreateCompatibleSurface(cb.X1, cb.Y1, cb.X2 - cb.X1, cb.Y2 - cb.Y1);

                    ci.SavedClipBox = this.clipBounds;
                    ci.SavedSurface = this.surface;
                    this.clipBounds = cb;
                    this.surface = ca;
                }
            }
        }

        /// <summary>
        /// INTERNAL
        /// </summary>
        /// <param name="softMask"></param>
        /// <param name="blendMode"></param>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public void EndGroup(GraphicSoftMask softMask, PdfBlendMode blendMode)
        {
            // Closes what BeginGroup opened in reverse order: first the blend entry, then the
            // soft-mask entry. It must receive the same softMask and blendMode as its BeginGroup,
            // or the wrong number of entries is popped.
            if (blendMode != PdfBlendMode.Normal)
            {
                if (blendMode != PdfBlendMode.Compatible)
                {
                    PdfRenderingSurface current = null;
                    if (this.clipStack.Count > 0)
                    {
                        DriveStack ci = this.clipStack.Pop();

                        current = this.surface;
                        if (ci.SavedSurface != null)
                        {
                            this.clipBounds = ci.SavedClipBox;
                            this.surface = ci.SavedSurface;

                            // Blends the group surface back onto the restored target with the
                            // chosen mode. The group surface's alpha is rounded to a byte, for
                            // example 1.0 gives 255.
                            FormFactory.BlendSurface(this.surface, current, (int)(current.Alpha * 255 + 0.5), this.colorBuffer, blendMode);
                        }
                    }
                }
            }

            // ApplyClipPath pops the soft-mask entry and composites through the mask kept in that
            // entry.
            if (softMask != null)
            {
                ApplyClipPath();
            }
        }

        /// <summary>
        /// INTERNAL
        /// </summary>
        /// <param name="node"></param>
        /// <param name="sx"></param>
        /// <param name="sy"></param>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public void BeginTransparencyGroup(PdfRenderNode node, double sx, double sy)
        {
            object[] o = (node.DisplayItem as object[]);

            PdfTransparencyGroup group = (o[0] as PdfTransparencyGroup);
            double[] bbox = (o[1] as double[]);

            // Scales the group box into pixels. Example: bbox (10, 20, 50, 60) with sx = sy = 2
            // gives (20, 40, 100, 120).
            bbox = new double[] { bbox[0] * sx, bbox[1] * sy, bbox[2] * sx, bbox[3] * sy };

            DriveStack ci = new DriveStack();
            // Pushed before the empty check. An empty group leaves SavedSurface null, so
            // EndTransparencyGroup pops it without restoring or compositing, and the surface and
            // clip never changed.
            this.clipStack.Push(ci);

            BoundingBox tb = new BoundingBox(bbox[0], bbox[1], bbox[2], bbox[3]);
            // Intersected with the current clip, so a group entirely outside the clip takes the
            // early return below.
            tb = BoundingBox.Intersect(tb, this.clipBounds);
            if (tb.X1 == tb.X2)
            {
                return;
            }

            PdfRenderingSurface tg = this.surface.CreateCompatibleSurface(tb.X1, tb.Y1, tb.X2 - tb.X1, tb.Y2 - tb.Y1);

            // The isolated and knockout flags and the node alpha travel on the group surface.
            // EndTransparencyGroup reads Alpha back from it when compositing.
            tg.IsIsolated = group.Isolated;
            tg.IsKnockout = group.Knockout;
            tg.Alpha = node.Alpha;

            ci.SavedClipBox = this.clipBounds;
            ci.SavedSurface = this.surface;
            this.clipBounds = tb;
            this.surface = tg;
        }

        /// <summary>
        /// INTERNAL
        /// </summary>
        /// <param name="node"></param>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public void EndTransparencyGroup(PdfRenderNode node)
        {
            // Pops the group entry and, if it replaced the surface, composites the group surface
            // onto the restored target at the group's alpha.
            PdfRenderingSurface tg = null;

            if (this.clipStack.Count > 0)
            {
                DriveStack ci = this.clipStack.Pop();

                tg = this.surface;
                if (ci.SavedSurface != null)
                {
                    this.clipBounds = ci.SavedClipBox;
                    this.surface = ci.SavedSurface;

                    // Alpha is rounded to a byte. Example: 0.5 gives (int)128.0, which is 128.
                    FormFactory.CompositeSurface(this.surface, tg, (int)(tg.Alpha * 255 + 0.5), this.colorBuffer);
                }
            }
        }

        /// <summary>
        /// INTERNAL
        /// </summary>
        /// <param name="node"></param>
        /// <param name="renderingMatrix"></param>
        public void RenderType3Text(PdfRenderNode node, PdfMatrix renderingMatrix)
        {
            // Paints Type 3 glyphs whose bitmaps were produced earlier by EndType3Glyph, using the
            // node colour and the glyph positions in the display item.
            PdfMatrix wctm = null;
            PdfMatrix tm = null;

            object[] o = (node.DisplayItem as object[]);

            object font = o[0];
            List<GlyphDisplayContext> glyphList = (o[1] as List<GlyphDisplayContext>);
            PdfMatrix textMatrix = (o[2] as PdfMatrix);

            // Without a colour space nothing is painted, because the glyph bitmaps are drawn only
            // in the node colour.
            if (node.ColorSpace != null)
            {
                node.ColorSpace.ConvertToRgb(node.Color, 0, this.colorBuffer, 0);
                this.colorBuffer[3] = (byte)(node.Alpha * 255);
                // Only the surface type triggers the gray collapse here, not the ChannelCount test
                // used for paths.
                if (this.surface.Type == PdfRenderingSurfaceType.GrayscaleByte)
                {
                    this.colorBuffer[0] = NodeStack.RgbToGray(this.colorBuffer, 0);
                    this.colorBuffer[1] = (byte)(node.Alpha * 255);
                }

                int ci;
                int ca;

                for (int i = 0; i < glyphList.Count; i++)
                {
                    // Each glyph uses the text matrix with its translation replaced by the glyph's
                    // X and Y, then combined with the rendering matrix.
                    wctm = new PdfMatrix(textMatrix);

                    wctm.TX = glyphList[i].X;
                    wctm.TY = glyphList[i].Y;

                    tm = new PdfMatrix(wctm);
                    tm.Multiply(renderingMatrix, true);

                    // compute rendering offset
                    ci = (int)Math.Floor(tm.TX);
                    ca = (int)Math.Floor(tm.TY);
                    tm.TX = ((int)((tm.TX - ci) * 5)) / 5.0;
                    tm.TY = ((int)((tm.TY - ca) * 5)) / 5.0;

                    // Glyphs without a bitmap are skipped. The bitmap is drawn at the integer
                    // pixel position in the colour in colorBuffer.
                    if (glyphList[i].BitmapGlyph != null)
                    {
                        FormFactory.SelectAssistant(this.surface, glyphList[i].BitmapGlyph, ci, ca, this.colorBuffer);
                    }
                }
            }
        }

        /// <summary>
        /// INTERNAL
        /// </summary>
        /// <param name="node"></param>
        /// <param name="sx"></param>
        /// <param name="sy"></param>
        /// <returns></returns>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public int BeginType3Glyph(PdfRenderNode node, double sx, double sy)
        {
            // Starts rendering one Type 3 glyph. It finds the glyph's pixel box from its content
            // stream, redirects drawing to a two-channel surface of that size, and returns the box
            // height.
            object[] o = (node.DisplayItem as object[]);

            Mivoza.Pdf.Core.PdfStream stream = (o[0] as Mivoza.Pdf.Core.PdfStream);
            Mivoza.Pdf.Core.Cos.PdfCosDictionaryContainer resources = (o[1] as Mivoza.Pdf.Core.Cos.PdfCosDictionaryContainer);
            PdfMatrix matrix = (o[2] as PdfMatrix);

            PdfContentStreamContainer cs = new PdfContentStreamContainer(resources);
            // The stream is rewound so bounds parsing always starts from the beginning, even if it
            // was read before.
            stream.Position = 0;
            BoundingBox cb = this.ComputeGlyphBounds(cs, stream, matrix);

            // An all-zero box means bounds parsing found nothing. A fixed box is then mapped
            // through node.RenderingMatrix and scaled by sx and sy instead.
            if (((cb.X1 == 0 && cb.Y1 == 0) && cb.X2 == 0) && cb.Y2 == 0)
            {
                PdfPoint[] points = new PdfPoint[] { new PdfPoint(-22, -22), new PdfPoint(22, 22) };
                node.RenderingMatrix.TransformVectors(points);
                points[0].X *= sx;
                points[0].Y *= sy;
                points[1].X *= sx;
                points[1].Y *= sy;

                cb.X1 = (int)Math.Min(points[0].X, points[1].X);
                cb.Y1 = (int)Math.Min(points[0].Y, points[1].Y);
                cb.X2 = (int)Math.Max(points[0].X, points[1].X);
                cb.Y2 = (int)Math.Max(points[0].Y, points[1].Y);
            }
            else
            {
                // Otherwise the parsed box is scaled into pixels with half a pixel added outward.
                // Example: X1 = 10, X2 = 20 and sx = 2 give 19 and 40.
                cb.X1 = (int)(cb.X1 * sx - 0.5);
                cb.Y1 = (int)(cb.Y1 * sy - 0.5);
                cb.X2 = (int)(cb.X2 * sx + 0.5);
                cb.Y2 = (int)(cb.Y2 * sy + 0.5);
            }

            // One more pixel of padding on every side. Example: 19 to 40 becomes 18 to 41.
            cb.X1 -= 1;
            cb.Y1 -= 1;
            cb.X2 += 1;
            cb.Y2 += 1;

            DriveStack ci = new DriveStack();
            this.clipStack.Push(ci);

            // A two-channel surface. EndType3Glyph later keeps only the second byte of each pixel.
            PdfRenderingSurface ca = new NChannelRenderingSurface(cb.X1,
                cb.Y1,
                cb.X2 - cb.X1,
                cb.Y2 - cb.Y1,
                2);

            ci.SavedClipBox = this.clipBounds;
            ci.SavedSurface = this.surface;
            this.clipBounds = cb;
            this.surface = ca;

            // Height of the padded box in pixels. Example: Y from 18 to 41 returns 23.
            return cb.Y2 - cb.Y1;
        }

        /// <summary>
        /// INTERNAL
        /// </summary>
        /// <param name="node"></param>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public void EndType3Glyph(PdfRenderNode node)
        {
            // Closes the glyph surface. The second byte of each pixel pair becomes a
            // single-channel bitmap, stored on the node's GlyphDisplayContext for RenderType3Text.
            NChannelRenderingSurface cs = null;

            if (this.clipStack.Count > 0)
            {
                DriveStack ci = this.clipStack.Pop();

                this.clipBounds = ci.SavedClipBox;

                // Read before surface is restored, because it is the glyph surface installed by
                // BeginType3Glyph.
                cs = this.surface as NChannelRenderingSurface;
                if (ci.SavedSurface != null)
                {
                    this.surface = ci.SavedSurface;
                }

                SingleChannelRenderingSurface mask = new SingleChannelRenderingSurface(cs.X, cs.Y, cs.Width, cs.Height);

                // Pixel i takes byte 2i + 1. Example: pixel 5 reads byte 11.
                for (int i = 0; i < mask.Bitmap.Length; i++)
                {
                    mask.Bitmap[i] = cs.Bitmap[2 * i + 1];
                }

                // Here the node's display item is a GlyphDisplayContext, not the object array used
                // by BeginType3Glyph.
                GlyphDisplayContext gc = (node.DisplayItem as GlyphDisplayContext);
                gc.BitmapGlyph = mask;
            }
        }

        private BoundingBox ComputeGlyphBounds(PdfContentStreamContainer container, Mivoza.Pdf.Core.PdfStream stream, PdfMatrix matrix)
        {
            // Parses a glyph content stream without drawing it. Each drawing event is passed to
            // renderer, built from matrix, and renderer.FreeEditor is returned afterwards.
            DomainEventArgs renderer = new DomainEventArgs(matrix);
            NodeType cs = new NodeType();
            cs.Context = container;
            // Each parser event is wired to a handler on renderer before parsing starts, so events
            // raised during parsing reach it.
            cs.strokePath += new ControlTable(renderer.PrintReference);
            cs.fillPath += new PartitionDictionary(renderer.ReduceConfig);
            cs.clipPath += new FileResolver(renderer.SearchControl);
            cs.endClip += new DatabaseSerializer(renderer.ShowStream);
            cs.paintShading += new AddinSettings(renderer.ReduceStub);
            cs.paintImage += new StreamInvoker(renderer.ConnectSelection);
            cs.paintMaskedImage += new StreamInvoker(renderer.TestNetwork);
            cs.paintImageMask += new StreamInvoker(renderer.ClearFile);
            cs.paintFormXObject += new ProjectInfo(renderer.AttachView);
            cs.paintPattern += new DeploymentOptions(renderer.CopyAddin);
            cs.paintText += new ViewTable(renderer.PrintActivator);

            cs.ParseContent(stream, true, true);

            // The same handlers are removed after parsing, so the NodeType object no longer calls
            // into renderer.
            cs.strokePath -= new ControlTable(renderer.PrintReference);
            cs.fillPath -= new PartitionDictionary(renderer.ReduceConfig);
            cs.clipPath -= new FileResolver(renderer.SearchControl);
            cs.endClip -= new DatabaseSerializer(renderer.ShowStream);
            cs.paintShading -= new AddinSettings(renderer.ReduceStub);
            cs.paintImage -= new StreamInvoker(renderer.ConnectSelection);
            cs.paintMaskedImage -= new StreamInvoker(renderer.TestNetwork);
            cs.paintImageMask -= new StreamInvoker(renderer.ClearFile);
            cs.paintFormXObject -= new ProjectInfo(renderer.AttachView);
            cs.paintPattern -= new DeploymentOptions(renderer.CopyAddin);
            cs.paintText -= new ViewTable(renderer.PrintActivator);

            // The result comes from renderer after every event of the parse has been handled.
            return renderer.FreeEditor;
        }
    }
}
