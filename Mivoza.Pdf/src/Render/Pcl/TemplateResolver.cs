/*
 * Serves per-character content streams for a font whose glyphs are drawn from streams rather than
 * outlines. Character codes map straight to glyph indices, and LoadGlyphStreams fills a dictionary
 * with the decoded streams found in charProcs under keys built from the names in valuesHandle.
 * GetGlyphStream returns nothing until LoadGlyphStreams has run, and BuildGlyph and
 * GetGlyphIndexByName never supply glyphs. FontMatrix and FontBBox are held for callers, with a
 * bounding box of 0,0,1,1 until one is set.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Fonts.TrueType;
using Mivoza.Pdf.Rendering.Core.Fonts;

namespace Mivoza.Pdf.Render.Pcl
{
    class TemplateResolver : EditorTable
    {
        /// <summary>
        /// Keyed by position in valuesHandle, which LookUpGlyphIndex makes equal to the character
        /// code.
        /// </summary>
        Dictionary<int, PdfStream> glyphStreams;
        PdfMatrix fontMatrix;
        double[] fontBBox;
        EncodingRecord[] handlerToken;

        internal TemplateResolver()
        {
            lineID = DeploymentConverter.logAvailable;
            fontMatrix = new PdfMatrix();
            fontBBox = new double[] { 0, 0, 1, 1 };
            glyphStreams = new Dictionary<int, PdfStream>();
            // One slot whose entry is left null.
            handlerToken = new EncodingRecord[1];
        }
        internal PdfMatrix FontMatrix
        {
            get
            {
                return fontMatrix;
            }
            set
            {
                fontMatrix = value;
            }
        }
        internal double[] FontBBox
        {
            get
            {
                return fontBBox;
            }
            set
            {
                fontBBox = value;
            }
        }
        internal override EncodingRecord[] EncodingRecords
        {
            get
            {
                return handlerToken;
            }
        }
        internal PdfStream GetGlyphStream(int glyphIndex)
        {
            // A glyph index that LoadGlyphStreams never filled gives null.
            PdfStream a = null;
            if (glyphStreams.ContainsKey(glyphIndex))
            {
                a = glyphStreams[glyphIndex];
            }
            return a;
        }
        internal override int LookUpGlyphIndex(int charCode)
        {
            // The character code is used directly as the glyph index, with no encoding lookup.
            return charCode;
        }
        /// <summary>
        /// Returns no outline, because glyphs come from the drawing streams in GetGlyphStream.
        /// </summary>
        protected override GlyphDefinition BuildGlyph(int glyphIndex)
        {
            return null;
        }
        internal override int GetGlyphIndexByName(string glyphName)
        {
            // Any name gives -1, since glyphs here are reachable only through character codes.
            return -1;
        }

        internal void LoadGlyphStreams(PdfCosDictionary charProcs)
        {
            // Null names are skipped; an index whose entry is missing or is not a stream keeps no
            // dictionary entry, and running this again overwrites earlier entries at the same
            // index.
            for (int a = 0; a < valuesHandle.Length; a++)
            {
                if (valuesHandle[a] != null)
                {
                    // The lookup key is a fixed prefix from ProcessInvoker followed by the name at
                    // this index.
                    PdfCosStream keyStream = charProcs[ProcessInvoker.SelectAssistant(11750) + valuesHandle[a]] as PdfCosStream;
                    if (keyStream != null)
                    {
                        PdfStream b = keyStream.DecodedStream;
                        glyphStreams[a] = b;
                    }
                }
            }
        }        
    }
}
