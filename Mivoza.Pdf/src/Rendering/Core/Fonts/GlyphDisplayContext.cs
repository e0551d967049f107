/*
 * Carries what a renderer needs to draw one glyph: a vector definition, a bitmap surface, a
 * position and a glyph index. Every property is plain storage with no validation or conversion.
 * Nothing ties the two glyph forms together, so either, both or neither may be set.
 */
namespace Mivoza.Pdf.Rendering.Core.Fonts
{
    /// <summary>
    /// Represents a glyph rendering data.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class GlyphDisplayContext
    {
        private GlyphDefinition _vectorGlyph;
        private Mivoza.Pdf.Rendering.RenderingSurfaces.PdfRenderingSurface _rasterGlyph;
        /// <summary>
        /// Position values are stored exactly as assigned; no unit or coordinate space is applied
        /// here.
        /// </summary>
        private double _x;
        private double _y;
        /// <summary>
        /// Stays 0 until set.
        /// </summary>
        private int _glyphIndex;

        public GlyphDisplayContext()
        {
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public GlyphDefinition VectorGlyph
        {
            get
            {
                return _vectorGlyph;
            }
            set
            {
                _vectorGlyph = value;
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public Mivoza.Pdf.Rendering.RenderingSurfaces.PdfRenderingSurface BitmapGlyph
        {
            get
            {
                return _rasterGlyph;
            }
            set
            {
                _rasterGlyph = value;
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public double X
        {
            get
            {
                return _x;
            }
            set
            {
                _x = value;
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public double Y
        {
            get
            {
                return _y;
            }
            set
            {
                _y = value;
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public int GlyphIndex
        {
            get
            {
                return _glyphIndex;
            }
            set
            {
                _glyphIndex = value;
            }
        }
    }
}
