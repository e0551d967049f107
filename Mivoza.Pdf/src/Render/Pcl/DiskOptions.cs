/*
 * Adapts a TreeNodeInfo font to the EditorTable base class. Load builds the font, gives it a fresh
 * 256-entry EditXmlFile array, and copies its metrics into inherited fields. After that, encoding
 * records and glyph-index lookups are forwarded to the font, and each glyph outline is produced by
 * a new DatabaseLayout.
 */
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.Core.Fonts;

namespace Mivoza.Pdf.Render.Pcl
{
    /// <summary>
    /// Table over the printer's built-in font; Load must run before any other member, because
    /// until then font is null.
    /// </summary>
    internal class DiskOptions : EditorTable
    {
        private TreeNodeInfo font;
        
        public DiskOptions()
        {
        }
        
        internal override Mivoza.Pdf.Graphics.Fonts.TrueType.EncodingRecord[] EncodingRecords
        {
            get { return font.EncodingRecords; }
        }
        
        internal override string[] EditXmlFile
        {
            get
            {
                return font.EditXmlFile;
            }
            
            set
            {
                font.EditXmlFile = value;
            }
        }
        
        internal void Load(string fontName)
        {
            font = new TreeNodeInfo();
            
            // Only a name equal to the string returned for 13668 selects the first resource. Every
            // other name, including null, loads the other one.
            if (fontName != null && fontName == ProcessInvoker.SelectAssistant(13668))
            {
                font.DetachNode(ProcessInvoker.SelectAssistant(13699));
            }
            else
            {
                font.DetachNode(ProcessInvoker.SelectAssistant(13716));
            }
            
            // This replaces whatever EditXmlFile array the font held after DetachNode. The 256
            // slots match DatabaseLayout, which gives empty glyphs for codes 256 and above.
            font.EditXmlFile = new string[256];
            unitsPerEm = font.UnitsPerEm;
            bounds = font.Bounds;
        }
        
        internal override int LookUpGlyphIndex(int charCode)
        {
            return font.LookUpGlyphIndex(charCode);
        }
        
        protected override GlyphDefinition BuildGlyph(int charCode)
        {
            // A new DatabaseLayout is created on every call, so outlines are not cached here.
            var layout = new DatabaseLayout(font);
            return layout.SelectAssistant(charCode);
        }
    }
}
