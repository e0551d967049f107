/*
 * Turns a character code into a glyph outline scaled to a unit em square. SelectAssistant fetches
 * the held font's byte-encoded command stream for the code, and ReadPathCommands decodes it into a
 * GraphicPath. The path is then scaled by 1/UnitsPerEm and wrapped in a GlyphDefinition. Any
 * failure along the way yields an empty or partial outline rather than an exception.
 */
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Fonts.TrueType;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.Core.Fonts;

namespace Mivoza.Pdf.Render.Pcl
{
    internal class DatabaseLayout
    {
        private TreeNodeInfo font;
        
        internal DatabaseLayout(TreeNodeInfo font)
        {
            this.font = font;
        }
        
        /// <summary>
        /// Returns an empty GlyphDefinition, with no path added, when the code is 256 or above or
        /// the font has no command bytes for it. Negative codes are not rejected here and go
        /// straight to SortDrive.
        /// </summary>
        internal GlyphDefinition SelectAssistant(int charCode)
        {
            var result = new GlyphDefinition();
            
            if (charCode >= 256)
            {
                return result;
            }
            
            var glyphData = this.font.SortDrive(charCode);
            
            if (glyphData != null && glyphData.Length > 0)
            {
                // The GraphicPath constructor is handed a MoveTo item at (0,0), and decoded
                // commands are added after it. RemoveFirst runs only once decoding is done.
                var item = new GraphicPathItem {ItemType = GraphicPathItemType.MoveTo, Points = new double[2]};
                var path = new GraphicPath(item);
                this.ReadPathCommands(glyphData, path);
                path.RemoveFirst();
                // Divides font units by UnitsPerEm on both axes; with a value of 1000, a point
                // at 500 becomes 0.5.
                var matrix = new PdfMatrix(1.0 / this.font.UnitsPerEm, 0.0, 0.0, 1.0 / this.font.UnitsPerEm, 0.0, 0.0);
                // Scaling follows the removal of the seed item, and the scaled path is the one
                // stored in the result.
                path.Transform(matrix);
                result.SelectAssistant.Add(path);
            }
            
            return result;
        }
        
        /// <summary>
        /// Each coordinate is a big-endian 16-bit signed value. For example, bytes 0xFF 0x38 give
        /// 255*256+56 = 65336, and the short cast turns that into -200. Decoding stops silently at
        /// an unknown opcode or a truncated operand list, keeping every command added so far.
        /// </summary>
        private void ReadPathCommands(byte[] commands, GraphicPath path)
        {
            var i = 0;
            while (i < commands.Length)
            {
                switch (commands[i])
                {
                    case 109:
                        // Opcode 109 needs 5 bytes: the opcode plus two 2-byte coordinates.
                        if (commands.Length - i < 5)
                        {
                            return;
                        }
                        
                        var moveX = (short)((commands[i + 1] * 256) + commands[i + 2]);
                        var moveY = (short)((commands[i + 3] * 256) + commands[i + 4]);
                        path.MoveTo(moveX, moveY);
                        i += 5;
                        break;
                    
                    case 108:
                        if (commands.Length - i < 5)
                        {
                            return;
                        }
                        
                        var lineX = (short)((commands[i + 1] * 256) + commands[i + 2]);
                        var lineY = (short)((commands[i + 3] * 256) + commands[i + 4]);
                        path.LineTo(lineX, lineY);
                        i += 5;
                        break;
                    
                    case 99:
                        // Opcode 99 needs 13 bytes: the opcode plus six 2-byte coordinates, which
                        // are two control points and the end point.
                        if (commands.Length - i < 13)
                        {
                            return;
                        }
                        
                        var x1 = (short)((commands[i + 1] * 256) + commands[i + 2]);
                        var y1 = (short)((commands[i + 3] * 256) + commands[i + 4]);
                        var x2 = (short)((commands[i + 5] * 256) + commands[i + 6]);
                        var y2 = (short)((commands[i + 7] * 256) + commands[i + 8]);
                        var x3 = (short)((commands[i + 9] * 256) + commands[i + 10]);
                        var y3 = (short)((commands[i + 11] * 256) + commands[i + 12]);
                        path.CurveTo(x1, y1, x2, y2, x3, y3);
                        i += 13;
                        break;
                    
                    // Opcode 104 has no operands, so the index advances by one byte.
                    case 104:
                        path.ClosePath();
                        i++;
                        break;
                    
                    default:
                        return;
                }
            }
        }
    }
}
