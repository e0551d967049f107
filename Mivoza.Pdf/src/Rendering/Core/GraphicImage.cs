/*
 * Holds a rendering surface together with an interpolation flag and derives new images from it.
 * The flag starts from the surface when that surface is an ImageRenderingSurface and otherwise
 * stays false. ConvertToColorSpace swaps the held surface in place, while TransformImage and
 * ScaleImage leave this object unchanged and return new wrappers.
 */
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.RenderingSurfaces;
using Mivoza.Pdf.Render.Pcl;
using System.ComponentModel;

namespace Mivoza.Pdf.Rendering.Core
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class GraphicImage
    {
        private PdfRenderingSurface image;

        /// <summary>
        /// Defaults to false and changes only through the constructor's ImageRenderingSurface check
        /// or the setter.
        /// </summary>
        private bool interpolate;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public GraphicImage(PdfRenderingSurface image)
        {
            this.image = image;

            ImageRenderingSurface imageSurface = image as ImageRenderingSurface;

            if (imageSurface != null)
            {
                this.interpolate = imageSurface.Interpolate;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfRenderingSurface Image
        {
            get
            {
                return this.image;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool Interpolate
        {
            get
            {
                return this.interpolate;
            }
            set
            {
                this.interpolate = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ConvertToColorSpace(PdfColorSpace colorSpace)
        {
            // Replaces the held surface instead of returning a copy and keeps the current width
            // and height, so a surface obtained earlier through Image is no longer the one wrapped
            // here.
            this.image = NodeStack.ConvertSurface(this.image, this.image.width, this.image.height, colorSpace);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public GraphicImage TransformImage(PdfMatrix m, int x, int y, int dx, int dy)
        {
            PdfRenderingSurface image = DatabaseTree.SearchAction(this.image, m, x, y, dx, dy, true);
            GraphicImage result = new GraphicImage(image);
            // Overwrites whatever the constructor took from the new surface, so a value set
            // through Interpolate carries over into derived images.
            result.Interpolate = this.interpolate;
            return result;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public GraphicImage ScaleImage(double x, double y, double w, double h)
        {
            PdfRenderingSurface image = DatabaseTree.SelectAssistant(this.image, x, y, w, h, true);
            GraphicImage result = new GraphicImage(image);
            result.Interpolate = this.interpolate;
            return result;
        }
    }
}
