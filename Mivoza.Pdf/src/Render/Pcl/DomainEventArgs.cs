/*
 * Grows a device-space bounding box as painting calls are reported. Each handled call combines the
 * state's CTM with the matrix given at construction, maps the drawn area through it and unions the
 * result into Bounds. Paths go through BookmarkAttribute.SearchAction along with the line width
 * and miter limit, while images use the unit square. The box starts all zero, which
 * BoundingBox.Union treats as empty, so the first area replaces it. StrokePath, ClipPath and the
 * shading, pattern and XObject calls leave the box unchanged.
 */
using System.Linq;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering;
using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Render.Pcl
{
    internal class DomainEventArgs
    {
        private BoundingBox boundingBox;
        private PdfMatrix matrix;

        internal DomainEventArgs(PdfMatrix matrix)
        {
            this.matrix = matrix;
            boundingBox = new BoundingBox();
        }


        /// <summary>
        /// The setter lets a caller reset or replace the accumulated box.
        /// </summary>
        internal BoundingBox Bounds
        {
            get { return boundingBox; }
            set { boundingBox = value; }
        }

        internal void Clip(GraphicPath path, PdfGraphicsState state)
        {
            PdfMatrix m = new PdfMatrix(state.CTM);
            m.Multiply(matrix, true);
            // Clip passes true as the last argument where FillPath passes false. The four returned
            // numbers are taken as opposite corners, and the BoundingBox constructor orders them
            // and rounds outward.
            double[] v = BookmarkAttribute.SearchAction(path.Start, m, state.LineWidth, state.MiterLimit, true);
            BoundingBox box = new BoundingBox(v[0], v[1], v[2], v[3]);
            boundingBox = BoundingBox.Union(boundingBox, box);
        }


        internal void FillPath(GraphicPath path, PdfGraphicsState state, PdfFillMode fillMode, bool stroke)
        {
            PdfMatrix m = new PdfMatrix(state.CTM);
            m.Multiply(matrix, true);
            double[] v = BookmarkAttribute.SearchAction(path.Start, m, state.LineWidth, state.MiterLimit, false);
            BoundingBox box = new BoundingBox(v[0], v[1], v[2], v[3]);
            boundingBox = BoundingBox.Union(boundingBox, box);
        }


        internal void StrokePath(GraphicPath path, PdfGraphicsState state, PdfFillMode fillMode)
        {

        }


        internal void ClipPath()
        {

        }


        internal void PaintShading(GraphicShading shading, PdfGraphicsState state)
        {

        }


        internal void PaintInlineImage(GraphicImage image, PdfGraphicsState state)
        {
            PdfMatrix m = new PdfMatrix(state.CTM);
            m.Multiply(matrix, true);
            // An image fills the unit square of its own space, so transforming (0, 0, 1, 1) gives
            // its extent without reading the image data.
            double[] v = m.TransformRectangle(0, 0, 1, 1);
            BoundingBox box = new BoundingBox(v[0], v[1], v[2], v[3]);
            boundingBox = BoundingBox.Union(boundingBox, box);
        }


        internal void PaintImage(GraphicImage image, PdfGraphicsState state)
        {
            PdfMatrix m = new PdfMatrix(state.CTM);
            m.Multiply(matrix, true);
            double[] v = m.TransformRectangle(0, 0, 1, 1);
            BoundingBox box = new BoundingBox(v[0], v[1], v[2], v[3]);
            boundingBox = BoundingBox.Union(boundingBox, box);
        }


        internal void PaintImageMask(GraphicImage image, PdfGraphicsState state)
        {
            PdfMatrix m = new PdfMatrix(state.CTM);
            m.Multiply(matrix, true);
            double[] v = m.TransformRectangle(0, 0, 1, 1);
            BoundingBox box = new BoundingBox(v[0], v[1], v[2], v[3]);
            boundingBox = BoundingBox.Union(boundingBox, box);
        }


        internal void PaintXObject(PdfCosStream xObject, PdfGraphicsState state)
        {
            
        }


        internal void RenderShading(PdfCosDictionary shading, PdfRenderingGraphicsState state, bool patternMode)
        {
            
        }


        internal void RenderPattern(PdfRenderingGraphicsState state)
        {
            
        }
    }
}
