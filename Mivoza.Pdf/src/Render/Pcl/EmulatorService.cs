/*
 * Paints PDF drawing operations onto a rendering surface and tracks two pieces of state that every
 * paint call reads: a current clip box and a current surface. Path operations hand the clip box
 * and the path outline to one shared rasterizer and read its bounds back. They then narrow those
 * bounds to the clip box and fill the result in a colour packed into a scratch buffer. Clips,
 * transparency groups, soft masks, blend modes, pattern tiles and Type 3 glyphs each push a layer
 * that saves the clip box and surface, then redirect drawing to a new surface. The matching end
 * call pops that layer, restores both values and, where the layer calls for it, composites the
 * drawing back. All of these share one stack, so begin and end calls must nest in strict last-in,
 * first-out order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.Pcl {
    internal class EmulatorService {
        /// <summary>
        /// Current clip rectangle in device pixels. It starts as a copy of the constructor bounds,
        /// push operations replace it with a narrower or layer-sized box, and each pop restores the
        /// box saved in that layer.
        /// </summary>
        private BoundingBox clipBox;

        /// <summary>
        /// One rasterizer is reused by every path operation. Each call gives it the clip box, adds
        /// the outline, runs ReduceStub and then reads ReduceConfig, so two path calls must never
        /// interleave.
        /// </summary>
        private DiskResolver rasterizer;

        /// <summary>
        /// Surface that paint calls draw into. Push operations swap it for a layer surface, and pop
        /// operations swap the saved parent back in.
        /// </summary>
        private PdfRenderingSurface surface;

        /// <summary>
        /// One entry per open layer, holding the clip box and surface to restore. MaskSurface is
        /// set only by clip layers and by the soft-mask layer of BeginTransparencyGroupOrMask.
        /// </summary>
        private Stack<DriveStack> layerStack;

        /// <summary>
        /// Shared colour scratch buffer. Bytes 0 to 2 hold RGB and byte 3 holds alpha. Gray and
        /// two-channel surfaces read gray from byte 0 and alpha from byte 1. Paint calls write
        /// their colour into it just before use.
        /// </summary>
        private byte[] colorBuffer;

        /// <summary>
        /// Set by Init. FillPath takes the fast fill only when this is true.
        /// </summary>
        private bool optimizeFill;

        internal EmulatorService(PdfRenderingSurface surface, BoundingBox bounds) {
            this.rasterizer = new DiskResolver();
            this.surface = surface;
            // The clip box starts as a copy of the given bounds, and the layer stack starts empty,
            // so a pop made before any push finds nothing to restore.
            this.clipBox = new BoundingBox(bounds.X1, bounds.Y1, bounds.X2, bounds.Y2);
            layerStack = new Stack<DriveStack>();
            colorBuffer = new byte[16384];
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Init(PdfRenderingSurface target, int x, int y, int width, int height, bool optimizeFill) {
            // Kept for FillPath, which also needs the rasterizer's SearchControl flag and a caller
            // that did not request an exact fill before it fills fast.
            this.optimizeFill = optimizeFill;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Release() {
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public double[] ComputePathBounds(GraphicPath path, PdfGraphicsState state, PdfMatrix matrix, bool stroke) {
            // Builds the same outline that StrokePath or FillPath would build, but paints nothing
            // and pushes no layer. It returns the rasterizer's bounds as an array.
            BoundingBox bounds = null;
            double scale = PackageDesigner.GetScale(matrix);
            // The flattening tolerance shrinks as the scale grows, so it stays at 0.3 device
            // pixels. At scale 2 it is 0.15 user units.
            double tolerance = 0.3 / scale;
            rasterizer.ShowStream(clipBox);
            if (stroke) {
                double lineWidth = state.LineWidth;
                // A stroke thinner than 0.3 device pixels is widened to one device pixel. For
                // example, width 0.1 at scale 2 gives 0.2, which is below 0.3, so the width
                // becomes 0.5, which maps to exactly 1 pixel.
                if (lineWidth * scale < 0.3) {
                    lineWidth = 1.0 / scale;
                }
                // A non-empty dash array takes the dashed route. A null or empty array strokes
                // solid.
                if (state.DashPattern != null && state.DashPattern.Length > 0) {
                    rasterizer.PrintActivator(path.Start, state, matrix, tolerance, lineWidth);
                }
                else {
                    rasterizer.CopyAddin(path.Start, state, matrix, tolerance, lineWidth);
                }
            }
            else {
                rasterizer.AttachView(path.Start, matrix, tolerance);
            }
            // ReduceConfig holds the outline's bounds only after ReduceStub has run on the built
            // outline, so these two steps stay in this order.
            rasterizer.ReduceStub();
            bounds = rasterizer.ReduceConfig;
            return bounds.ToArray();
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void StrokePath(GraphicPath path, PdfRenderingGraphicsState state, PdfMatrix matrix) {
            // Tolerance and minimum width are derived exactly as in ComputePathBounds, so the
            // bounds reported there match what is painted here.
            double scale = PackageDesigner.GetScale(matrix);
            double tolerance = 0.3 / scale;
            double lineWidth = state.LineWidth;
            if (lineWidth * scale < 0.3) {
                lineWidth = 1.0 / scale;
            }
            // The rasterizer receives the clip box before the outline is added.
            rasterizer.ShowStream(clipBox);
            if (state.DashPattern != null && state.DashPattern.Length > 0) {
                rasterizer.PrintActivator(path.Start, state, matrix, tolerance, lineWidth);
            }
            else {
                rasterizer.CopyAddin(path.Start, state, matrix, tolerance, lineWidth);
            }
            rasterizer.ReduceStub();
            BoundingBox pathBounds = rasterizer.ReduceConfig;
            // The soft-mask and blend layers are pushed before painting and popped by
            // EndTransparencyGroupOrMask at the end, so the stroke lands on those layers.
            BeginTransparencyGroupOrMask(pathBounds.ToArray(), state);
            BoundingBox bounds = BoundingBox.Intersect(pathBounds, clipBox);
            // An empty intersection leaves X1 not below X2, and nothing is painted.
            // EndTransparencyGroupOrMask still runs so the layers pushed above are popped.
            if (bounds.X1 < bounds.X2) {
                state.StrokeColorSpace.ConvertToRgb(state.StrokeColor, 0, colorBuffer, 0);
                // Alpha is truncated, not rounded. A StrokeAlpha of 0.5 gives byte 127.
                colorBuffer[3] = (byte)(state.StrokeAlpha * 255.0);
                // Gray and two-channel surfaces read gray from byte 0 and alpha from byte 1, so
                // the RGB is folded to gray and the alpha is copied down. Byte 3 is left as set.
                if (surface.Type == PdfRenderingSurfaceType.GrayscaleByte || surface.ChannelCount == 2) {
                    colorBuffer[0] = NodeStack.RgbToGray(colorBuffer, 0);
                    colorBuffer[1] = (byte)(state.StrokeAlpha * 255.0);
                }
                // Strokes are always filled with the nonzero winding rule and never use the fast
                // fill.
                ComponentResolver.SearchAction(rasterizer, PdfFillMode.Winding, bounds, surface, colorBuffer, false);
            }
            EndTransparencyGroupOrMask(state);
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void ClipStrokePath(GraphicPath path, PdfRenderingGraphicsState state, PdfMatrix matrix) {
            // The stroke outline becomes a clip. It pushes a layer holding a one-channel coverage
            // mask, and later drawing goes to a fresh surface until EndClip composites it
            // back through that mask.
            state.ClipDepth++;
            double scale = PackageDesigner.GetScale(matrix);
            double tolerance = 0.3 / scale;
            double lineWidth = state.LineWidth;
            if (lineWidth * scale < 0.3) {
                lineWidth = 1.0 / scale;
            }
            // The outline is built exactly as in StrokePath, with the same tolerance and minimum
            // width.
            rasterizer.ShowStream(clipBox);
            if (state.DashPattern != null && state.DashPattern.Length > 0) {
                rasterizer.PrintActivator(path.Start, state, matrix, tolerance, lineWidth);
            }
            else {
                rasterizer.CopyAddin(path.Start, state, matrix, tolerance, lineWidth);
            }
            rasterizer.ReduceStub();
            // Unlike ClipPath, this route has no early exit, so every call ends up with a mask
            // layer and a new current surface.
            DriveStack layer = new DriveStack();
            layerStack.Push(layer);
            BoundingBox bounds = rasterizer.ReduceConfig;
            bounds = BoundingBox.Intersect(bounds, clipBox);
            // The mask and the layer surface share one rectangle: the outline's bounds narrowed to
            // the current clip box.
            layer.MaskSurface = new SingleChannelRenderingSurface(bounds.X1, bounds.Y1, bounds.X2 - bounds.X1, bounds.Y2 - bounds.Y1);
            PdfRenderingSurface layerSurface = surface.CreateCompatibleSurface(bounds.X1, bounds.Y1, bounds.X2 - bounds.X1, bounds.Y2 - bounds.Y1);
            // The outline is rasterized into the mask surface with no colour buffer.
            ComponentResolver.SearchAction(rasterizer, PdfFillMode.Winding, bounds, layer.MaskSurface, null, false);
            // The old clip box and surface are saved before they are replaced. That saved pair
            // lets EndClip composite the layer surface back onto the parent through the mask.
            layer.SavedClipBox = clipBox;
            layer.SavedSurface = surface;
            clipBox = bounds;
            surface = layerSurface;
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FillPath(GraphicPath path, PdfGraphicsState state, PdfMatrix matrix, PdfFillMode fillMode, bool exactFill) {
            double scale = PackageDesigner.GetScale(matrix);
            double tolerance = 0.3 / scale;
            rasterizer.ShowStream(clipBox);
            rasterizer.AttachView(path.Start, matrix, tolerance);
            rasterizer.ReduceStub();
            BoundingBox pathBounds = rasterizer.ReduceConfig;
            // The soft-mask and blend layers are opened with the path's own bounds, before
            // narrowing. The blend surface therefore covers the whole outline, even beyond the
            // clip box.
            BeginTransparencyGroupOrMask(pathBounds.ToArray(), state as PdfRenderingGraphicsState);
            BoundingBox bounds = BoundingBox.Intersect(pathBounds, clipBox);
            if (bounds.X1 < bounds.X2) {
                // The fast fill needs all three conditions: the rasterizer's SearchControl flag,
                // optimizeFill from Init, and no request for an exact fill.
                bool fastFill = rasterizer.SearchControl && optimizeFill && !exactFill;
                state.FillColorSpace.ConvertToRgb(state.FillColor, 0, colorBuffer, 0);
                colorBuffer[3] = (byte)(state.FillAlpha * 255.0);
                if (surface.Type == PdfRenderingSurfaceType.GrayscaleByte || surface.ChannelCount == 2) {
                    colorBuffer[0] = NodeStack.RgbToGray(colorBuffer, 0);
                    colorBuffer[1] = (byte)(state.FillAlpha * 255.0);
                }
                // Unlike strokes, fills use the caller's fill rule.
                ComponentResolver.SearchAction(rasterizer, fillMode, bounds, surface, colorBuffer, fastFill);
            }
            EndTransparencyGroupOrMask(state as PdfRenderingGraphicsState);
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void ClipPath(GraphicPath path, PdfGraphicsState state, PdfMatrix matrix, PdfFillMode fillMode) {
            // ClipDepth is raised here and the layer is pushed unconditionally, so every call
            // needs exactly one EndClip.
            state.ClipDepth++;
            double scale = PackageDesigner.GetScale(matrix);
            double tolerance = 0.3 / scale;
            // This is the same outline route FillPath takes, but here the result becomes a clip
            // instead of paint.
            rasterizer.ShowStream(clipBox);
            rasterizer.AttachView(path.Start, matrix, tolerance);
            rasterizer.ReduceStub();
            DriveStack layer = new DriveStack();
            layerStack.Push(layer);
            // The layer was pushed above, so even the early return below leaves one entry for
            // EndClip to pop.
            BoundingBox bounds = rasterizer.ReduceConfig;
            bounds = BoundingBox.Intersect(bounds, clipBox);
            // When the clip is empty, or the rasteriser reports SearchControl, only the clip box
            // is narrowed. No mask or surface is made, and the layer's null mask and parent make
            // EndClip restore just the clip box.
            if (bounds.X1 == bounds.X2 || rasterizer.SearchControl) {
                layer.SavedClipBox = clipBox;
                clipBox = bounds;
                return;
            }
            // Only a non-empty clip that reaches this point gets a mask. EndClip then composites
            // the layer surface back through the mask onto the saved surface.
            layer.MaskSurface = new SingleChannelRenderingSurface(bounds.X1, bounds.Y1, bounds.X2 - bounds.X1, bounds.Y2 - bounds.Y1);
            PdfRenderingSurface layerSurface = surface.CreateCompatibleSurface(bounds.X1, bounds.Y1, bounds.X2 - bounds.X1, bounds.Y2 - bounds.Y1, true);
            ComponentResolver.SearchAction(rasterizer, fillMode, bounds, layer.MaskSurface, null, false);
            layer.SavedClipBox = clipBox;
            layer.SavedSurface = surface;
            clipBox = bounds;
            surface = layerSurface;
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void EndClip() {
            // With an empty stack this call does nothing.
            if (layerStack.Count > 0) {
                DriveStack layer = layerStack.Pop();
                // The clip box is restored for every kind of layer. The surface is swapped back
                // only when the layer holds both a mask and a parent. A layer from a
                // narrowing-only clip or an empty image mask therefore restores just the box.
                clipBox = layer.SavedClipBox;
                PdfRenderingSurface mask = layer.MaskSurface;
                PdfRenderingSurface parent = layer.SavedSurface;
                if (mask != null && parent != null) {
                    PdfRenderingSurface layerSurface = surface;
                    // The layer's drawing is merged onto the parent through the coverage mask, and
                    // the parent becomes current again.
                    FormFactory.CompositeThroughMask(parent, layerSurface, mask);
                    surface = parent;
                }
            }
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FillShading(GraphicShading shading, PdfGraphicsState state, PdfMatrix matrix, bool applyEffects) {
            BoundingBox shadingBounds = shading.GetBounds(matrix);
            // The shading's device bounds are narrowed to the clip box. An empty result returns
            // before any layer is pushed, so nothing needs to be popped.
            BoundingBox bounds = BoundingBox.Intersect(shadingBounds, clipBox);
            if (bounds.X1 == bounds.X2) {
                return;
            }
            // applyEffects decides whether soft-mask and blend layers wrap this call. The Begin
            // and End calls both test it, which keeps the stack balanced.
            if (applyEffects) {
                BeginTransparencyGroupOrMask(bounds.ToArray(), state as PdfRenderingGraphicsState);
            }
            PdfRenderingSurface target = surface;
            // With partial fill alpha, the shading is drawn onto a temporary surface the size of
            // the bounds and then merged once at that alpha. For example, a FillAlpha of 0.5
            // merges at 127.
            if (state.FillAlpha < 1.0) {
                target = surface.CreateCompatibleSurface(bounds.X1, bounds.Y1, bounds.X2 - bounds.X1, bounds.Y2 - bounds.Y1);
            }
            if (shading.UseBackground) {
                shading.ColorSpace.ConvertToRgb(shading.Background, 0, colorBuffer, 0);
                // Alpha follows the RGB colour in byte 3.
                colorBuffer[3] = 255;
                if (target.Type == PdfRenderingSurfaceType.GrayscaleByte || target.ChannelCount == 2) {
                    colorBuffer[0] = NodeStack.RgbToGray(colorBuffer, 0);
                    colorBuffer[1] = 255;
                }
                int x;
                // The background colour fills the whole clip box, not just the shading bounds,
                // before the shading is drawn over it.
                for (int y = clipBox.Y1; y < clipBox.Y2; ++y) {
                    for (x = clipBox.X1; x < clipBox.X2; ++x) {
                        target.SetPixel(x, y, colorBuffer, 0);
                    }
                }
            }
            ReferenceStream.ConnectSelection(shading, matrix, target, bounds);
            if (state.FillAlpha < 1.0) {
                FormFactory.CompositeSurface(surface, target, (int)(state.FillAlpha * 255.0), colorBuffer);
            }
            if (applyEffects) {
                EndTransparencyGroupOrMask(state as PdfRenderingGraphicsState);
            }
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FillImage(GraphicImage image, PdfGraphicsState state) {
            // A zero-width or zero-height image returns before any layer is pushed, so no End call
            // is needed.
            if (image.Image.width == 0 || image.Image.height == 0) {
                return;
            }
            // Mapping the unit square through the CTM gives the image's device rectangle, which
            // sizes the transparency layers.
            double[] imageBounds = state.CTM.TransformRectangle(0.0, 0.0, 1.0, 1.0);
            BeginTransparencyGroupOrMask(imageBounds, state as PdfRenderingGraphicsState);
            PdfColorSpace colorSpace = image.Image.ColorSpace;
            bool isIndexed = false;
            if (colorSpace.Type == PdfColorSpaceType.Indexed) {
                isIndexed = true;
            }
            // An image whose colour-space type differs from the surface's is converted first.
            // Indexed images are exempt here.
            if (surface.ColorSpace.Type != colorSpace.Type && !isIndexed) {
                image.ConvertToColorSpace(surface.ColorSpace);
                colorSpace = image.Image.ColorSpace;
            }
            // Width and height are the lengths of the CTM's transformed unit vectors, truncated.
            // For example, M11 = 300.7 with M12 = 0 gives 300.
            int width = (int)System.Math.Sqrt(state.CTM.M11 * state.CTM.M11 + state.CTM.M12 * state.CTM.M12);
            int height = (int)System.Math.Sqrt(state.CTM.M21 * state.CTM.M21 + state.CTM.M22 * state.CTM.M22);
            // The image is resampled only when it is larger than its device size on both axes. The
            // target size is at least 1 by 1. A 1200 by 800 image drawn at 300 by 200 becomes 300
            // by 200. An image larger on only one axis is drawn as it is.
            if (width < image.Image.width) {
                if (height < image.Image.height) {
                    if (width < 1) {
                        width = 1;
                    }
                    if (height < 1) {
                        height = 1;
                    }
                    BoundingBox surfaceBounds = surface.Bounds;
                    image = image.TransformImage(state.CTM, surfaceBounds.X1, surfaceBounds.Y1, width, height);
                }
            }
            // After resampling, any remaining type mismatch is converted, except an indexed image
            // drawn onto a gray surface.
            if (colorSpace.Type != surface.ColorSpace.Type) {
                if (colorSpace.Type != PdfColorSpaceType.Indexed || surface.ColorSpace.Type != PdfColorSpaceType.GrayScale) {
                    image.ConvertToColorSpace(surface.ColorSpace);
                }
            }
            // The image is painted with no fill colour at the fill alpha truncated to a byte,
            // clipped to the current clip box.
            MenuType.ReplaceFile(image, surface, clipBox, state.CTM, null, 0, (int)(state.FillAlpha * 255.0));
            EndTransparencyGroupOrMask(state as PdfRenderingGraphicsState);
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void ClipImageMask(GraphicImage mask, PdfGraphicsState state) {
            // The layer is pushed before the size check, so even an empty mask needs its EndClip.
            DriveStack layer = new DriveStack();
            layerStack.Push(layer);
            if (mask.Image.width == 0 || mask.Image.height == 0) {
                // An empty mask clips everything away. The clip box becomes a zero-size box, and
                // because no mask or parent is saved, EndClip only restores the old box.
                layer.SavedClipBox = clipBox;
                layer.MaskSurface = null;
                layer.SavedSurface = null;
                clipBox = new BoundingBox(0, 0, 0, 0);
                return;
            }
            // The unit square through the CTM gives the mask's device rectangle, which is narrowed
            // to the clip box to size both the mask and the layer surface.
            double[] maskRectangle = state.CTM.TransformRectangle(0.0, 0.0, 1.0, 1.0);
            BoundingBox bounds = new BoundingBox(maskRectangle[0], maskRectangle[1], maskRectangle[2], maskRectangle[3]);
            bounds = BoundingBox.Intersect(bounds, clipBox);
            layer.MaskSurface = new SingleChannelRenderingSurface(bounds.X1, bounds.Y1, bounds.X2 - bounds.X1, bounds.Y2 - bounds.Y1);
            PdfRenderingSurface layerSurface = surface.CreateCompatibleSurface(bounds.X1, bounds.Y1, bounds.X2 - bounds.X1, bounds.Y2 - bounds.Y1);
            PdfMatrix imageMatrix = new PdfMatrix(state.CTM);
            int width = (int)System.Math.Sqrt(state.CTM.M11 * state.CTM.M11 + state.CTM.M12 * state.CTM.M12);
            int height = (int)System.Math.Sqrt(state.CTM.M21 * state.CTM.M21 + state.CTM.M22 * state.CTM.M22);
            // This uses the same rule as FillImage: the mask is shrunk only when it exceeds its
            // device size on both axes, and never below 1 by 1.
            if (width < mask.Image.width) {
                if (height < mask.Image.height) {
                    BoundingBox surfaceBounds = surface.Bounds;
                    if (width < 1) {
                        width = 1;
                    }
                    if (height < 1) {
                        height = 1;
                    }
                    mask = mask.TransformImage(imageMatrix, surfaceBounds.X1, surfaceBounds.Y1, width, height);
                }
            }
            // The mask image is drawn into the single-channel mask over that surface's full bounds
            // at full opacity.
            MenuType.ReplaceFile(mask, layer.MaskSurface, layer.MaskSurface.Bounds, imageMatrix, null, 0, 255);
            layer.SavedClipBox = clipBox;
            layer.SavedSurface = surface;
            clipBox = bounds;
            surface = layerSurface;
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FillImageWithMask(GraphicImage image, PdfGraphicsState state) {
            // The calls nest in order. The transparency layers open first, the image's own mask
            // becomes a clip, the image is filled through it, and the clip closes before the
            // transparency layers do.
            double[] imageBounds = state.CTM.TransformRectangle(0.0, 0.0, 1.0, 1.0);
            BeginTransparencyGroupOrMask(imageBounds, state as PdfRenderingGraphicsState);
            ImageRenderingSurface imageSurface = image.Image as ImageRenderingSurface;
            // The mask taken from the image's pixel provider is wrapped as a separate image so
            // that ClipImageMask can rasterize it.
            ClipImageMask(new GraphicImage(new ImageRenderingSurface(imageSurface.PixelProvider.Image.Mask, true)), state);
            FillImage(image, state);
            EndClip();
            EndTransparencyGroupOrMask(state as PdfRenderingGraphicsState);
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FillImageMask(GraphicImage stencil, PdfGraphicsState state) {
            // An empty stencil returns before any layer is pushed.
            if (stencil.Image.width == 0 || stencil.Image.height == 0) {
                return;
            }
            double[] stencilBounds = state.CTM.TransformRectangle(0.0, 0.0, 1.0, 1.0);
            BeginTransparencyGroupOrMask(stencilBounds, state as PdfRenderingGraphicsState);
            int width = (int)System.Math.Sqrt(state.CTM.M11 * state.CTM.M11 + state.CTM.M12 * state.CTM.M12);
            int height = (int)System.Math.Sqrt(state.CTM.M21 * state.CTM.M21 + state.CTM.M22 * state.CTM.M22);
            PdfMatrix imageMatrix = new PdfMatrix(state.CTM);
            // The stencil is shrunk under the same both-axes rule as the other image calls.
            if (width < stencil.Image.width) {
                if (height < stencil.Image.height) {
                    BoundingBox surfaceBounds = surface.Bounds;
                    if (width < 1) {
                        width = 1;
                    }
                    if (height < 1) {
                        height = 1;
                    }
                    stencil = stencil.TransformImage(imageMatrix, surfaceBounds.X1, surfaceBounds.Y1, width, height);
                }
            }
            state.FillColorSpace.ConvertToRgb(state.FillColor, 0, colorBuffer, 0);
            // The fill alpha is truncated into byte 3, as in the path fills.
            colorBuffer[3] = (byte)(state.FillAlpha * 255.0);
            // Here indexed surfaces also get the gray-plus-alpha colour, unlike the other fills,
            // which test ChannelCount.
            if (surface.Type == PdfRenderingSurfaceType.GrayscaleByte || surface.ColorSpace.Type == PdfColorSpaceType.Indexed) {
                colorBuffer[0] = NodeStack.RgbToGray(colorBuffer, 0);
                colorBuffer[1] = (byte)(state.FillAlpha * 255.0);
            }
            // The stencil is drawn in the fill colour within the clip box.
            MenuType.ReplaceFile(stencil, surface, clipBox, imageMatrix, colorBuffer, 0, (int)(state.FillAlpha * 255.0));
            EndTransparencyGroupOrMask(state as PdfRenderingGraphicsState);
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void BeginPatternTile(GraphicPattern pattern, PdfRenderingGraphicsState state, PdfMatrix matrix) {
            // Pattern cell content is drawn onto a layer sized to the pattern box in device space.
            // EndPatternTile pops it and returns it as the tile.
            double[] patternBox = pattern.Bbox;
            // The pattern box is mapped into device space. The layer is not narrowed to the clip
            // box, so the whole cell is kept for tiling.
            patternBox = matrix.TransformRectangle(patternBox[0], patternBox[1], patternBox[2], patternBox[3]);
            DriveStack layer = new DriveStack();
            layerStack.Push(layer);
            BoundingBox bounds = new BoundingBox(patternBox[0], patternBox[1], patternBox[2], patternBox[3]);
            PdfRenderingSurface layerSurface = surface.CreateCompatibleSurface(bounds.X1, bounds.Y1, bounds.X2 - bounds.X1, bounds.Y2 - bounds.Y1);
            layer.SavedClipBox = clipBox;
            layer.SavedSurface = surface;
            clipBox = bounds;
            surface = layerSurface;
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public PdfRenderingSurface EndPatternTile() {
            PdfRenderingSurface result = null;
            if (layerStack.Count > 0) {
                DriveStack layer = layerStack.Pop();
                clipBox = layer.SavedClipBox;
                result = surface;
                if (layer.SavedSurface != null) {
                    surface = layer.SavedSurface;
                }
            }
            return result;
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void RenderPattern(GraphicPath path, PdfRenderingGraphicsState state, PdfMatrix matrix, bool stroke) {
            GraphicPattern pattern = stroke ? state.StrokePattern : state.FillPattern;
            PdfRenderingSurface tile = pattern.Tile;
            // The area covered by the path is mapped back through the inverted pattern matrix into
            // pattern space, where the steps apply.
            double[] area = BookmarkAttribute.SearchAction(path.Start, state, stroke);
            PdfMatrix inverse = new PdfMatrix(pattern.Matrix);
            inverse.Invert();
            area = inverse.TransformRectangle(area[0], area[1], area[2], area[3]);
            // Cell indices cover the area in steps. With area 0,0 to 250,130, an XStep of 100 and
            // a YStep of 50, the column range is 0 up to 3 and the row range is 0 up to 3. The
            // loops stop before the last index, so columns 0 to 2 and rows 0 to 2 are drawn.
            int firstColumn = (int)System.Math.Floor(area[0] / pattern.XStep);
            int firstRow = (int)System.Math.Floor(area[1] / pattern.YStep);
            int lastColumn = (int)System.Math.Ceiling(area[2] / pattern.XStep);
            int lastRow = (int)System.Math.Ceiling(area[3] / pattern.YStep);
            PdfMatrix tileMatrix = new PdfMatrix(matrix);
            tileMatrix.Multiply(pattern.Matrix);
            // The tile's current position replaces the translation, so every placement is offset
            // from where the tile surface sits.
            tileMatrix.TX = tile.X;
            tileMatrix.TY = tile.Y;
            int column, row;
            PdfMatrix placement;
            int originalX = tile.X;
            int originalY = tile.Y;
            for (row = firstRow; row < lastRow; ++row) {
                for (column = firstColumn; column < lastColumn; ++column) {
                    // Each cell's step offset is combined with the tile matrix, and only the
                    // resulting translation moves the tile.
                    placement = PdfMatrix.TranslatedMatrix(column * pattern.XStep, row * pattern.YStep);
                    placement.Multiply(tileMatrix, true);
                    tile.X = (int)placement.TX;
                    tile.Y = (int)placement.TY;
                    // Each placement is merged at full opacity and clipped to the current clip
                    // box.
                    FormFactory.CompositeSurfaceClipped(surface, tile, 255, clipBox, colorBuffer);
                }
            }
            // The same tile surface is moved in place for every cell, so its position is put back
            // afterwards.
            tile.X = originalX;
            tile.Y = originalY;
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void BeginSoftMask(double[] boundingBox, PdfRenderingGraphicsState state) {
            // Starts rendering a soft mask's group into a two-channel surface. EndSoftMask must
            // follow to pop it.
            if (state.UpdateImage != null) {
                // The mask group is drawn into a two-channel surface limited to the clip box.
                // Without a soft mask on the state, nothing is pushed.
                BoundingBox bounds = new BoundingBox(boundingBox[0], boundingBox[1], boundingBox[2], boundingBox[3]);
                bounds = BoundingBox.Intersect(bounds, clipBox);
                PdfRenderingSurface maskSurface = new NChannelRenderingSurface(bounds.X1, bounds.Y1, bounds.X2 - bounds.X1, bounds.Y2 - bounds.Y1, 2);
                PdfColorSpace groupColorSpace;
                double[] backdrop;
                // A luminosity mask surface is pre-filled with the backdrop converted to gray and
                // rounded, so a gray of 0.5 gives 128. The group's colour space defaults to gray
                // when none is set. An alpha mask gets no pre-fill here.
                if (state.UpdateImage.Luminosity) {
                    groupColorSpace = (state.UpdateImage.Mask.TransparencyGroup as PdfTransparencyGroup).ColorSpace;
                    if (groupColorSpace == null) {
                        groupColorSpace = new PdfGrayColorSpace();
                    }
                    backdrop = new double[1];
                    NodeStack.ConvertColor(groupColorSpace, state.UpdateImage.BackdropColor, 0, new PdfGrayColorSpace(), backdrop, 0);
                    maskSurface.Clear((int)(backdrop[0] * 255.0 + 0.5));
                }
                DriveStack layer = new DriveStack();
                layerStack.Push(layer);
                layer.SavedClipBox = clipBox;
                layer.SavedSurface = surface;
                clipBox = bounds;
                surface = maskSurface;
            }
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void EndSoftMask(PdfRenderingGraphicsState state) {
            // Acts only when the state holds a soft mask, which matches the push condition in
            // BeginSoftMask.
            if (state.UpdateImage != null) {
                NChannelRenderingSurface maskSurface = null;
                if (layerStack.Count > 0) {
                    DriveStack layer = layerStack.Pop();
                    maskSurface = surface as NChannelRenderingSurface;
                    SingleChannelRenderingSurface softMask = new SingleChannelRenderingSurface(maskSurface.X, maskSurface.Y, maskSurface.Width, maskSurface.Height);
                    // Luminosity masks take channel 0 of the two-channel surface and alpha masks
                    // take channel 1. Pixel i sits at bytes 2i and 2i+1.
                    int channel = state.UpdateImage.Luminosity ? 0 : 1;
                    for (int i = 0; i < softMask.Bitmap.Length; ++i) {
                        softMask.Bitmap[i] = maskSurface.Bitmap[2 * i + channel];
                    }
                    // An optional transfer function remaps each byte through the range 0 to 1 and
                    // back, with rounding. For example, byte 51 becomes input 0.2, and an output
                    // of 0.5 becomes 128.
                    if (state.UpdateImage.TransferFunction != null) {
                        PdfFunctions.PdfFunction transfer = state.UpdateImage.TransferFunction;
                        double[] input = new double[1];
                        for (int i = 0; i < softMask.Bitmap.Length; ++i) {
                            input[0] = softMask.Bitmap[i] / 255.0;
                            double[] output = transfer.Calculate(input);
                            softMask.Bitmap[i] = (byte)(output[0] * 255.0 + 0.5);
                        }
                    }
                    // The finished mask is stored on the state, and BeginTransparencyGroupOrMask
                    // applies it to later painting.
                    state.UpdateImage.SoftMaskSurface = softMask;
                    clipBox = layer.SavedClipBox;
                    surface = layer.SavedSurface;
                }
            }
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void BeginTransparencyGroupOrMask(double[] boundingBox, PdfRenderingGraphicsState state) {
            // The soft-mask layer is pushed before the blend layer. EndTransparencyGroupOrMask
            // pops the blend layer first, then the mask, so the two calls must use the same state.
            if (state.UpdateImage != null) {
                // The mask layer carries the finished soft mask as its MaskSurface. When
                // EndTransparencyGroupOrMask calls EndClip, the masked drawing is composited back
                // through it.
                DriveStack maskLayer = new DriveStack();
                layerStack.Push(maskLayer);
                maskLayer.SavedClipBox = clipBox;
                maskLayer.MaskSurface = state.UpdateImage.SoftMaskSurface;
                maskLayer.SavedSurface = surface;
                BoundingBox maskBounds = state.UpdateImage.SoftMaskSurface.Bounds;
                // Drawing goes to a surface sized to the soft mask, and the clip box becomes the
                // mask's bounds instead of being narrowed.
                PdfRenderingSurface maskedSurface = surface.CreateCompatibleSurface(maskBounds.X1, maskBounds.Y1, maskBounds.X2 - maskBounds.X1, maskBounds.Y2 - maskBounds.Y1);
                clipBox = maskBounds;
                surface = maskedSurface;
            }
            // Normal and Compatible push no blend layer. Any other mode draws onto a surface sized
            // to the given bounding box, not narrowed to the clip box.
            if (state.BlendMode != PdfBlendMode.Normal) {
                if (state.BlendMode != PdfBlendMode.Compatible) {
                    BoundingBox bounds = new BoundingBox(boundingBox[0], boundingBox[1], boundingBox[2], boundingBox[3]);
                    DriveStack blendLayer = new DriveStack();
                    layerStack.Push(blendLayer);
                    PdfRenderingSurface blendSurface = surface.CreateCompatibleSurface(bounds.X1, bounds.Y1, bounds.X2 - bounds.X1, bounds.Y2 - bounds.Y1);
                    blendLayer.SavedClipBox = clipBox;
                    blendLayer.SavedSurface = surface;
                    clipBox = bounds;
                    surface = blendSurface;
                }
            }
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void EndTransparencyGroupOrMask(PdfRenderingGraphicsState state) {
            // These tests mirror the ones in BeginTransparencyGroupOrMask, so this call pops
            // exactly the layers that one pushed, as long as the state's blend mode and soft mask
            // are unchanged between the two calls.
            if (state.BlendMode != PdfBlendMode.Normal) {
                if (state.BlendMode != PdfBlendMode.Compatible) {
                    PdfRenderingSurface blendSurface = null;
                    if (layerStack.Count > 0) {
                        DriveStack layer = layerStack.Pop();
                        blendSurface = surface;
                        if (layer.SavedSurface != null) {
                            clipBox = layer.SavedClipBox;
                            surface = layer.SavedSurface;
                            // The blend layer is merged with its Alpha rounded to a byte under the
                            // state's blend mode. An Alpha of 1.0 gives 255.
                            FormFactory.BlendSurface(surface, blendSurface, (int)(blendSurface.Alpha * 255.0 + 0.5), colorBuffer, state.BlendMode);
                        }
                    }
                }
            }
            if (state.UpdateImage != null) {
                // The soft-mask layer holds both a mask and a parent, so EndClip composites the
                // masked drawing back and restores the surface.
                EndClip();
            }
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void BeginTransparencyGroup(double[] boundingBox, PdfRenderingGraphicsState state, PdfMatrix matrix, PdfTransparencyGroup group) {
            // The layer is pushed even when the group is empty, so EndTransparencyGroup always has
            // an entry to pop. That empty layer has no saved surface and is popped without
            // merging.
            DriveStack layer = new DriveStack();
            layerStack.Push(layer);
            BoundingBox bounds = new BoundingBox(boundingBox[0], boundingBox[1], boundingBox[2], boundingBox[3]);
            bounds = BoundingBox.Intersect(bounds, clipBox);
            // When the group lies outside the clip box, the state's alphas and blend mode are left
            // unchanged.
            if (bounds.X1 == bounds.X2) {
                return;
            }
            PdfRenderingSurface groupSurface = surface.CreateCompatibleSurface(bounds.X1, bounds.Y1, bounds.X2 - bounds.X1, bounds.Y2 - bounds.Y1);
            groupSurface.IsIsolated = group.Isolated;
            groupSurface.IsKnockout = group.Knockout;
            // Group alpha moves to the group surface, and the state's alphas and blend mode are
            // reset. This keeps them from being applied twice, once inside the group and again
            // when EndTransparencyGroup merges it.
            groupSurface.Alpha = state.FillAlpha;
            state.FillAlpha = 1.0;
            state.StrokeAlpha = 1.0;
            state.BlendMode = PdfBlendMode.Normal;
            layer.SavedClipBox = clipBox;
            layer.SavedSurface = surface;
            clipBox = bounds;
            surface = groupSurface;
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void EndTransparencyGroup() {
            PdfRenderingSurface groupSurface = null;
            if (layerStack.Count > 0) {
                DriveStack layer = layerStack.Pop();
                groupSurface = surface;
                if (layer.SavedSurface != null) {
                    clipBox = layer.SavedClipBox;
                    surface = layer.SavedSurface;
                    // The group is merged at its alpha rounded to a byte: 0.5 gives 127.5 + 0.5,
                    // truncated to 128.
                    FormFactory.CompositeSurface(surface, groupSurface, (int)(groupSurface.Alpha * 255.0 + 0.5), colorBuffer);
                }
            }
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void RenderType3Text(PdfRenderingGraphicsState state, PdfMatrix matrix) {
            // Only fonts whose SearchDialog equals this value are drawn here, as prebuilt bitmap
            // glyphs. Any other font draws nothing through this call.
            if (state.ExitMemory.FontProgram.Font.SearchDialog == DeploymentConverter.logAvailable) {
                DrawBitmapGlyphs(state, matrix);
            }
        }

        internal void DrawBitmapGlyphs(PdfRenderingGraphicsState state, PdfMatrix matrix) {
            PdfMatrix glyphMatrix = null;
            EditorTable font = state.ExitMemory.FontProgram.Font;
            // Nothing is drawn when no fill colour space is set.
            if (state.FillColorSpace != null) {
                state.FillColorSpace.ConvertToRgb(state.FillColor, 0, colorBuffer, 0);
                colorBuffer[3] = (byte)(state.FillAlpha * 255.0);
                // Only GrayscaleByte surfaces get the gray-plus-alpha layout here. Two-channel
                // surfaces keep the RGBA layout.
                if (surface.Type == PdfRenderingSurfaceType.GrayscaleByte) {
                    colorBuffer[0] = NodeStack.RgbToGray(colorBuffer, 0);
                    colorBuffer[1] = (byte)(state.FillAlpha * 255.0);
                }
                int x;
                int y;
                // Each entry places one glyph. Its position replaces the translation of a copy of
                // the shared glyph matrix, and the device matrix then gives the pixel position.
                for (int i = 0; i < state.RegisterCommand.Count; ++i) {
                    glyphMatrix = new PdfMatrix(state.UpdateReference);
                    glyphMatrix.TX = state.RegisterCommand[i].X;
                    glyphMatrix.TY = state.RegisterCommand[i].Y;
                    PdfMatrix deviceMatrix = new PdfMatrix(glyphMatrix);
                    deviceMatrix.Multiply(matrix, true);
                    // Floor splits the device position into a whole pixel and a fraction, and the
                    // fraction is snapped down to a fifth. For example, 10.37 gives x = 10, and
                    // 0.37 times 5 is 1.85, truncated to 1, which is 0.2.
                    x = (int)System.Math.Floor(deviceMatrix.TX);
                    y = (int)System.Math.Floor(deviceMatrix.TY);
                    deviceMatrix.TX = (int)((deviceMatrix.TX - x) * 5) / 5.0;
                    deviceMatrix.TY = (int)((deviceMatrix.TY - y) * 5) / 5.0;
                    // Entries without a bitmap are skipped. The others are drawn at the
                    // whole-pixel position in the fill colour.
                    if (state.RegisterCommand[i].BitmapGlyph != null) {
                        FormFactory.SelectAssistant(surface, state.RegisterCommand[i].BitmapGlyph, x, y, colorBuffer);
                    }
                }
            }
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public int BeginType3Glyph(PdfStream glyphStream, PdfRenderingGraphicsState state, PdfMatrix vectorMatrix, PdfMatrix contentMatrix) {
            PdfContentStreamContainer resources = new PdfContentStreamContainer(state.FontDictionary as PdfCosDictionaryContainer);
            // The glyph's content is parsed without drawing to find its device bounds.
            BoundingBox bounds = ProcessContent(resources, glyphStream, contentMatrix);
            // All-zero bounds mean nothing was measured. A fallback box from -20 to 20 on both
            // axes is mapped through vectorMatrix instead, so a scale of 0.5 yields -10 to 10.
            if (bounds.X1 == 0) {
                if (bounds.Y1 == 0 && bounds.X2 == 0) {
                    if (bounds.Y2 == 0) {
                        PdfPoint[] corners = new PdfPoint[2];
                        corners[0] = new PdfPoint(-20, -20);
                        corners[1] = new PdfPoint(20, 20);
                        vectorMatrix.TransformVectors(corners);
                        bounds.X1 = (int)System.Math.Min(corners[0].X, corners[1].X);
                        bounds.Y1 = (int)System.Math.Min(corners[0].Y, corners[1].Y);
                        bounds.X2 = (int)System.Math.Max(corners[0].X, corners[1].X);
                        bounds.Y2 = (int)System.Math.Max(corners[0].Y, corners[1].Y);
                    }
                }
            }
            // One pixel of margin is added on each side. Bounds of 5,5 to 15,20 become 4,4 to
            // 16,21, a surface 12 wide and 17 high.
            bounds.X1--;
            bounds.Y1--;
            bounds.X2++;
            bounds.Y2++;
            DriveStack layer = new DriveStack();
            layerStack.Push(layer);
            // The glyph is drawn into a two-channel surface that becomes current, and the clip box
            // becomes the glyph bounds. This layer is not narrowed to the outer clip.
            PdfRenderingSurface glyphSurface = new NChannelRenderingSurface(bounds.X1, bounds.Y1, bounds.X2 - bounds.X1, bounds.Y2 - bounds.Y1, 2);
            layer.SavedClipBox = clipBox;
            layer.SavedSurface = surface;
            clipBox = bounds;
            surface = glyphSurface;
            // Returns the glyph surface height including the margin. EndType3Glyph pops the layer
            // and returns the surface.
            return bounds.Y2 - bounds.Y1;
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public PdfRenderingSurface EndType3Glyph() {
            PdfRenderingSurface result = null;
            // Returns the glyph surface and restores the parent. On an empty stack it returns null
            // and leaves the state unchanged.
            if (layerStack.Count > 0) {
                DriveStack layer = layerStack.Pop();
                clipBox = layer.SavedClipBox;
                result = surface;
                if (layer.SavedSurface != null) {
                    surface = layer.SavedSurface;
                }
            }
            return result;
        }

        private BoundingBox ProcessContent(PdfContentStreamContainer resources, PdfStream stream, PdfMatrix matrix) {
            // The collector starts from the given matrix and receives each paint event the parser
            // raises. Its FreeEditor value is returned as the content's bounds.
            DomainEventArgs collector = new DomainEventArgs(matrix);
            NodeType parser = new NodeType();
            parser.Context = resources;
            // Each handler added here is removed after parsing with the same event and handler
            // pairing, so the parser does not keep the collector attached afterwards.
            parser.strokePath += collector.PrintReference;
            parser.fillPath += collector.ReduceConfig;
            parser.clipPath += collector.SearchControl;
            parser.endClip += collector.ShowStream;
            parser.paintShading += collector.ReduceStub;
            parser.paintImage += collector.ConnectSelection;
            parser.paintMaskedImage += collector.TestNetwork;
            parser.paintImageMask += collector.ClearFile;
            parser.paintFormXObject += collector.AttachView;
            parser.paintPattern += collector.CopyAddin;
            parser.paintText += collector.PrintActivator;
            parser.ParseContent(stream, true, true);
            parser.strokePath -= collector.PrintReference;
            parser.fillPath -= collector.ReduceConfig;
            parser.clipPath -= collector.SearchControl;
            parser.endClip -= collector.ShowStream;
            parser.paintShading -= collector.ReduceStub;
            parser.paintImage -= collector.ConnectSelection;
            parser.paintMaskedImage -= collector.TestNetwork;
            parser.paintImageMask -= collector.ClearFile;
            parser.paintFormXObject -= collector.AttachView;
            parser.paintPattern -= collector.CopyAddin;
            parser.paintText -= collector.PrintActivator;
            return collector.FreeEditor;
        }
    }
}
