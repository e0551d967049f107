/*
 * Holds the vector outline of one glyph as an ordered list of GraphicPath entries that starts
 * empty.
 */
using System.Collections.Generic;

namespace Mivoza.Pdf.Rendering.Core.Fonts
{
    /// <summary>
    /// Represents a glyhp vector definition.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class GlyphDefinition
    {
        private List<GraphicPath> _graphicOps;

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public GlyphDefinition()
        {
            _graphicOps = new List<GraphicPath>();
        }

        /// <summary>
        /// Returns the live list rather than a copy, so callers append paths to it directly.
        /// </summary>
        internal List<GraphicPath> SelectAssistant
        {
            get
            {
                return _graphicOps;
            }
        }
    }
}
