/*
 * Builds a glyph outline by interpreting a charstring in the CFF Type 2 encoding. PrintReference
 * resolves the glyph number through the ClientQueue font and fetches its byte program. Execute
 * decodes the bytes into operands kept on an XmlFileInvoker and into operators that consume them
 * as relative moves, lines and curves on a GraphicPath, and the finished path is then transformed
 * by a font matrix. Subroutine calls and the composite form of EndChar re-enter Execute through
 * RunNested, which caps nesting. The hint count passes by reference through every nested run, and
 * Put and Get share one transient array per instance.
 */
using System;
using Mivoza.Pdf.Rendering.Core.Fonts;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Render.Pcl
{
    internal class ImageService
    {
        internal ImageService(ClientQueue fontSet)
        {
            font = fontSet;
            buffer = new byte[32];
            transientArray = new double[64];
        }

        /// <summary>
        /// Returns an empty GlyphDefinition when the glyph number cannot be resolved or has no
        /// program; otherwise the definition holds the single path built from that program.
        /// </summary>
        internal GlyphDefinition PrintReference(int name)
        {
            GlyphDefinition glyphdef = new GlyphDefinition();

            // When DisposeActivator.propStoreHeader is not 0xffff and UncheckCondition.lockID is
            // set, a nonzero glyph number is first remapped through ReduceConfig, and a mapped
            // result of 0 means no glyph. Otherwise the number is only checked against GlyphCount.
            if ((font.DisposeActivator.propStoreHeader != 0xffff) && (font.UncheckCondition.lockID != null))
            {
                if (name != 0)
                {
                    name = font.UncheckCondition.ReduceConfig((ushort)name);
                    if (name == 0)
                    {
                        return glyphdef;
                    }
                }
            }
            else if (name >= font.GlyphCount)
            {
                return glyphdef;
            }

            byte[] cs = font.SortDrive(name);
            if (cs == null)
            {
                return glyphdef;
            }

            // len is passed unchanged to every subroutine and EndChar call; Execute itself walks
            // the whole byte array regardless of it.
            int len = font.DeleteXmlFile(name);
            int hintCount = 0;
            // Points is a fresh zeroed array, so the path opens at (0, 0) and the program's first
            // relative operator is measured from the glyph origin.
            GraphicPath path = new GraphicPath(new GraphicPathItem() { ItemType = GraphicPathItemType.MoveTo, Points = new double[2] });
            XmlFileInvoker cp = new XmlFileInvoker();

            // hintCount accumulates stem pairs across the main program and every subroutine it
            // calls, because HintMask and CntrMask need the running total to know how many mask
            // bytes follow.
            this.Execute(cs, len, cp, ref hintCount, path);

            // The font-wide matrix is the default, and a matrix on the first GenerateIcon entry
            // replaces it. It is applied once after the whole program has run, so all drawing
            // operators work in untransformed charstring units.
            PdfMatrix matrix = this.font.DisposeActivator.nameInstance;
            if ((this.font.GenerateIcon != null) && (this.font.GenerateIcon.Count > 0))
            {
                CommandStack command = this.font.GenerateIcon[0];
                if ((command != null) && (command.nameInstance != null))
                {
                    matrix = command.nameInstance;
                }
            }

            path.Transform(new PdfMatrix(matrix));

            glyphdef.SelectAssistant.Add(path);
            return glyphdef;
        }

        /// <summary>
        /// Bytes 28 and 32-255 encode numbers pushed with SearchControl; the other codes are
        /// operators that read their arguments from cp. A number or escape whose extra bytes would
        /// run past the end stops this run at once instead of reading out of range. firstPoint is
        /// local, so each nested run starts with it set.
        /// </summary>
        private void Execute(byte[] cs, int len, XmlFileInvoker cp, ref int hintCount, GraphicPath path)
        {
            bool firstPoint = true;
            int command = 0;
            double operand;

            for (int i = 0; i < cs.Length; i++)
            {
                command = cs[i];
                switch (command)
                {
                    // Single-byte numbers are the byte minus 139, covering -107 to 107: 139 gives
                    // 0, 32 gives -107 and 246 gives 107.
                    case 32:
                    case 33:
                    case 34:
                    case 35:
                    case 36:
                    case 37:
                    case 38:
                    case 39:
                    case 40:
                    case 41:
                    case 42:
                    case 43:
                    case 44:
                    case 45:
                    case 46:
                    case 47:
                    case 48:
                    case 49:
                    case 50:
                    case 51:
                    case 52:
                    case 53:
                    case 54:
                    case 55:
                    case 56:
                    case 57:
                    case 58:
                    case 59:
                    case 60:
                    case 61:
                    case 62:
                    case 63:
                    case 64:
                    case 65:
                    case 66:
                    case 67:
                    case 68:
                    case 69:
                    case 70:
                    case 71:
                    case 72:
                    case 73:
                    case 74:
                    case 75:
                    case 76:
                    case 77:
                    case 78:
                    case 79:
                    case 80:
                    case 81:
                    case 82:
                    case 83:
                    case 84:
                    case 85:
                    case 86:
                    case 87:
                    case 88:
                    case 89:
                    case 90:
                    case 91:
                    case 92:
                    case 93:
                    case 94:
                    case 95:
                    case 96:
                    case 97:
                    case 98:
                    case 99:
                    case 100:
                    case 101:
                    case 102:
                    case 103:
                    case 104:
                    case 105:
                    case 106:
                    case 107:
                    case 108:
                    case 109:
                    case 110:
                    case 111:
                    case 112:
                    case 113:
                    case 114:
                    case 115:
                    case 116:
                    case 117:
                    case 118:
                    case 119:
                    case 120:
                    case 121:
                    case 122:
                    case 123:
                    case 124:
                    case 125:
                    case 126:
                    case 127:
                    case 128:
                    case 129:
                    case 130:
                    case 131:
                    case 132:
                    case 133:
                    case 134:
                    case 135:
                    case 136:
                    case 137:
                    case 138:
                    case 139:
                    case 140:
                    case 141:
                    case 142:
                    case 143:
                    case 144:
                    case 145:
                    case 146:
                    case 147:
                    case 148:
                    case 149:
                    case 150:
                    case 151:
                    case 152:
                    case 153:
                    case 154:
                    case 155:
                    case 156:
                    case 157:
                    case 158:
                    case 159:
                    case 160:
                    case 161:
                    case 162:
                    case 163:
                    case 164:
                    case 165:
                    case 166:
                    case 167:
                    case 168:
                    case 169:
                    case 170:
                    case 171:
                    case 172:
                    case 173:
                    case 174:
                    case 175:
                    case 176:
                    case 177:
                    case 178:
                    case 179:
                    case 180:
                    case 181:
                    case 182:
                    case 183:
                    case 184:
                    case 185:
                    case 186:
                    case 187:
                    case 188:
                    case 189:
                    case 190:
                    case 191:
                    case 192:
                    case 193:
                    case 194:
                    case 195:
                    case 196:
                    case 197:
                    case 198:
                    case 199:
                    case 200:
                    case 201:
                    case 202:
                    case 203:
                    case 204:
                    case 205:
                    case 206:
                    case 207:
                    case 208:
                    case 209:
                    case 210:
                    case 211:
                    case 212:
                    case 213:
                    case 214:
                    case 215:
                    case 216:
                    case 217:
                    case 218:
                    case 219:
                    case 220:
                    case 221:
                    case 222:
                    case 223:
                    case 224:
                    case 225:
                    case 226:
                    case 227:
                    case 228:
                    case 229:
                    case 230:
                    case 231:
                    case 232:
                    case 233:
                    case 234:
                    case 235:
                    case 236:
                    case 237:
                    case 238:
                    case 239:
                    case 240:
                    case 241:
                    case 242:
                    case 243:
                    case 244:
                    case 245:
                    case 246:
                        operand = command - 139; cp.SearchControl(operand); break;
                    case 247:
                    case 248:
                    case 249:
                    // Two-byte values from 108 to 1131: (b0 - 247) * 256 + b1 + 108. For example,
                    // 247, 0 gives 108, and 250, 255 gives 768 + 255 + 108 = 1131.
                    case 250: { if (i + 1 >= cs.Length) return; int bt = cs[i + 1]; operand = (command - 247) * 256 + bt + 108; cp.SearchControl(operand); i++; } break;
                    case 251:
                    case 252:
                    case 253:
                    // Negative mirror of the previous case: 251, 0 gives -108, and 254, 255 gives
                    // -1131.
                    case 254: { if (i + 1 >= cs.Length) return; int bt = cs[i + 1]; operand = -(command - 251) * 256 - bt - 108; cp.SearchControl(operand); i++; } break;
                    // A 16.16 fixed-point value. The short cast makes the first two bytes a signed
                    // integer part, and the last two are a fraction of 65536, so 0x00 0x01 0x80
                    // 0x00 gives 1 + 32768 / 65536 = 1.5.
                    case 255: { if (i + 4 >= cs.Length) return; int intFromBytes = (short)((cs[i + 1] << 8) + cs[i + 2]); int fracFromBytes = (cs[i + 3] << 8) + cs[i + 4]; operand = intFromBytes + fracFromBytes / 65536f; cp.SearchControl(operand); i += 4; } break;
                    // Signed 16-bit integer from the next two bytes; for example, 0xFF 0xFE gives
                    // -2.
                    case 28: if (i + 2 >= cs.Length) return; operand = (short)((cs[i + 1] << 8) + cs[i + 2]); cp.SearchControl(operand); i += 2; break;
                    // Codes 1 and 18 share HStem, and 3 and 23 share VStem. Stem values never
                    // reach the path; they only raise hintCount.
                    case 1: this.HStem(cp, ref hintCount, ref firstPoint); break;
                    case 3: this.VStem(cp, ref hintCount, ref firstPoint); break;
                    case 18: this.HStem(cp, ref hintCount, ref firstPoint); break;
                    case 23: this.VStem(cp, ref hintCount, ref firstPoint); break;
                    case 4: this.VMoveTo(cp, path, ref firstPoint); break;
                    case 5: this.RLineTo(cp, path); break;
                    case 6: this.HLineTo(cp, path); break;
                    case 7: this.VLineTo(cp, path); break;
                    case 8: this.RRCurveTo(cp, path); break;
                    case 30: this.VHCurveTo(cp, path); break;
                    case 31: this.HVCurveTo(cp, path); break;
                    case 24: this.RCurveLine(cp, path); break;
                    case 25: this.RLineCurve(cp, path); break;
                    case 26: this.VVCurveTo(cp, path); break;
                    case 27: this.HHCurveTo(cp, path); break;
                    case 21: this.RMoveTo(cp, path, ref firstPoint); break;
                    case 22: this.HMoveTo(cp, path, ref firstPoint); break;
                    // Subroutines run with the same operand store and path, so their pushes and
                    // drawing continue exactly where the caller left off.
                    case 29: this.CallGSubr(len, cp, ref hintCount, path); break;
                    case 10: this.CallSubr(len, cp, ref hintCount, path); break;
                    // The loop does not stop after EndChar and keeps decoding any bytes that
                    // follow in cs.
                    case 14: this.EndChar(len, cp, ref hintCount, path); break;
                    // Mask operators are followed by inline mask bytes. The returned byte count is
                    // added to i so those bytes are not decoded as commands.
                    case 19: i += this.HintMask(cp, ref hintCount, ref firstPoint); break;
                    case 20: i += this.CntrMask(cp, ref hintCount, ref firstPoint); break;
                    // The escape's second byte selects the operator. Unlisted second bytes do
                    // nothing, and the i++ below skips that byte in every case.
                    case 12:
                        if (i + 1 >= cs.Length) return;
                        byte info = cs[i + 1];
                        switch (info)
                        {
                            case 3: this.And(cp); break;
                            case 4: this.Or(cp); break;
                            case 5: this.Not(cp); break;
                            case 9: this.Abs(cp); break;
                            case 10: this.Add(cp); break;
                            case 11: this.Sub(cp); break;
                            case 12: this.Div(cp); break;
                            case 14: this.Neg(cp); break;
                            case 15: this.Eq(cp); break;
                            case 18: this.Drop(cp); break;
                            case 20: this.Put(cp); break;
                            case 21: this.Get(cp); break;
                            case 22: this.IfElse(cp); break;
                            case 23: this.PushRandom(cp); break;
                            case 24: this.Mul(cp); break;
                            case 26: this.Sqrt(cp); break;
                            case 27: this.Dup(cp); break;
                            case 28: this.Exch(cp); break;
                            case 29: this.Index(cp); break;
                            case 30: this.Roll(cp); break;
                            case 34: this.HFlex(cp, path); break;
                            case 35: this.Flex(cp, path); break;
                            case 36: this.HFlex1(cp, path); break;
                            case 37: this.Flex1(cp, path); break;
                        }

                        i++; break;
                }
            }
        }

        /// <summary>
        /// While firstPoint is set, an odd operand count means one extra leading value, which is
        /// removed from the front before counting. All remaining operands are then removed two per
        /// iteration and each iteration adds one to count; for example, 5 operands drop one and add
        /// 2.
        /// </summary>
        private void HStem(XmlFileInvoker cp, ref int count, ref bool firstPoint)
        {
            if (firstPoint && (cp.ReduceConfig % 2 == 1))
            {
                cp.ConnectSelection();
                firstPoint = false;
            }

            for (; cp.ReduceConfig > 0; count++)
            {
                double yMove = cp.ReduceStub();
                double xMove2 = cp.ReduceStub();
            }
        }

        /// <summary>
        /// Counts vertical stems exactly as HStem does. It also counts the implicit stems that
        /// HintMask and CntrMask find still stored.
        /// </summary>
        private void VStem(XmlFileInvoker cp, ref int count, ref bool firstPoint)
        {
            if (firstPoint && (cp.ReduceConfig % 2 == 1))
            {
                cp.ConnectSelection();
                firstPoint = false;
            }

            for (; cp.ReduceConfig > 0; count++)
            {
                double xMove = cp.ReduceStub();
                double yMove2 = cp.ReduceStub();
            }
        }

        /// <summary>
        /// Operands still stored when a mask arrives are counted as vertical stem pairs before the
        /// mask length is computed.
        /// </summary>
        private int HintMask(XmlFileInvoker cp, ref int hintCount, ref bool firstPoint)
        {
            int num = 0;

            if (cp.ReduceConfig > 0)
            {
                VStem(cp, ref hintCount, ref firstPoint);
            }

            if (hintCount > 0)
            {
                // This is hintCount rounded up to whole bytes: 8 stems give 7 / 8 + 1 = 1 byte,
                // and 9 stems give 8 / 8 + 1 = 2. Zero stems return 0, so nothing is skipped.
                num = ((hintCount - 1) / 8) + 1;
            }

            cp.TestNetwork();
            return num;
        }

        /// <summary>
        /// The skip length is computed exactly as in HintMask.
        /// </summary>
        private int CntrMask(XmlFileInvoker cp, ref int hintCount, ref bool firstPoint)
        {
            int num = 0;

            if (cp.ReduceConfig > 0)
            {
                VStem(cp, ref hintCount, ref firstPoint);
            }

            if (hintCount > 0)
            {
                num = ((hintCount - 1) / 8) + 1;
            }

            cp.TestNetwork();
            return num;
        }

        /// <summary>
        /// While firstPoint is set, an odd count such as 3 marks the first value as extra, and it
        /// is dropped before dx and dy are read.
        /// </summary>
        private void RMoveTo(XmlFileInvoker cp, GraphicPath path, ref bool firstPoint)
        {
            if (firstPoint)
            {
                if ((cp.ReduceConfig % 2) == 1)
                {
                    cp.ConnectSelection();
                    firstPoint = false;
                }
            }

            double xMove = cp.ConnectSelection();
            double yMove = cp.ConnectSelection();

            path.RelativeMoveTo(xMove, yMove);
            cp.TestNetwork();
        }

        /// <summary>
        /// Here an even count marks the extra leading value: with 2 operands the first is dropped
        /// and the second is the move.
        /// </summary>
        private void HMoveTo(XmlFileInvoker cp, GraphicPath path, ref bool firstPoint)
        {
            if (firstPoint)
            {
                if ((cp.ReduceConfig % 2) == 0)
                {
                    cp.ConnectSelection();
                    firstPoint = false;
                }
            }

            double xMove = cp.ConnectSelection();

            path.RelativeMoveTo(xMove, 0.0);
            cp.TestNetwork();
        }

        /// <summary>
        /// Vertical counterpart of HMoveTo, using the same even-count rule.
        /// </summary>
        private void VMoveTo(XmlFileInvoker cp, GraphicPath path, ref bool firstPoint)
        {
            if (firstPoint)
            {
                if ((cp.ReduceConfig % 2) == 0)
                {
                    cp.ConnectSelection();
                    firstPoint = false;
                }
            }

            double yMove = cp.ConnectSelection();

            path.RelativeMoveTo(0.0, yMove);
            cp.TestNetwork();
        }

        /// <summary>
        /// Draws one line per (dx, dy) pair while two or more remain, so 6 operands give three
        /// segments.
        /// </summary>
        private void RLineTo(XmlFileInvoker cp, GraphicPath path)
        {
            for (; cp.ReduceConfig >= 2; )
            {
                double xMove = cp.ConnectSelection();
                double yMove = cp.ConnectSelection();

                path.RelativeLineTo(xMove, yMove);
            }

            cp.TestNetwork();
        }

        /// <summary>
        /// Horizontal and vertical lines alternate, starting horizontal. With an odd count the
        /// first dx is drawn alone and the rest go as (dy, dx) pairs, so 3 operands draw h, v, h.
        /// An even count draws (dx, dy) pairs, so 4 operands draw h, v, h, v.
        /// </summary>
        private void HLineTo(XmlFileInvoker cp, GraphicPath path)
        {
            if ((cp.ReduceConfig % 2) == 1)
            {
                double xMove = cp.ConnectSelection();
                path.RelativeLineTo(xMove, 0.0);

                for (; cp.ReduceConfig > 0; )
                {
                    double yMove = cp.ConnectSelection();
                    path.RelativeLineTo(0.0, yMove);
                    xMove = cp.ConnectSelection();
                    path.RelativeLineTo(xMove, 0.0);
                }
            }
            else
            {
                for (; cp.ReduceConfig > 0; )
                {
                    double xMove = cp.ConnectSelection();
                    path.RelativeLineTo(xMove, 0.0);
                    double yMove = cp.ConnectSelection();
                    path.RelativeLineTo(0.0, yMove);
                }
            }
        }

        /// <summary>
        /// Mirror of HLineTo, starting vertical: 3 operands draw v, h, v.
        /// </summary>
        private void VLineTo(XmlFileInvoker cp, GraphicPath path)
        {
            if ((cp.ReduceConfig % 2) == 1)
            {
                double yMove = cp.ConnectSelection();
                path.RelativeLineTo(0.0, yMove);

                for (; cp.ReduceConfig > 0; )
                {
                    double xMove = cp.ConnectSelection();
                    path.RelativeLineTo(xMove, 0.0);
                    yMove = cp.ConnectSelection();
                    path.RelativeLineTo(0.0, yMove);
                }
            }
            else
            {
                for (; cp.ReduceConfig > 0; )
                {
                    double yMove = cp.ConnectSelection();
                    path.RelativeLineTo(0.0, yMove);
                    double xMove = cp.ConnectSelection();
                    path.RelativeLineTo(xMove, 0.0);
                }
            }
        }

        /// <summary>
        /// Each group of six operands is one cubic curve given as successive deltas; 12 operands
        /// draw two curves.
        /// </summary>
        private void RRCurveTo(XmlFileInvoker cp, GraphicPath path)
        {
            for (; cp.ReduceConfig >= 6; )
            {
                double x1 = cp.ConnectSelection();
                double y1 = cp.ConnectSelection();
                double x2 = cp.ConnectSelection();
                double y2 = cp.ConnectSelection();
                double xMove = cp.ConnectSelection();
                double yMove = cp.ConnectSelection();

                path.RelativeCurveTo(x1, y1, x2, y2, xMove, yMove);
            }

            cp.TestNetwork();
        }

        /// <summary>
        /// Curves are drawn while eight or more operands remain, which leaves exactly two for the
        /// closing line; 14 operands give two curves and then a line.
        /// </summary>
        private void RCurveLine(XmlFileInvoker cp, GraphicPath path)
        {
            for (; cp.ReduceConfig >= 8; )
            {
                double x1 = cp.ConnectSelection();
                double y1 = cp.ConnectSelection();
                double x2 = cp.ConnectSelection();
                double y2 = cp.ConnectSelection();
                double x3 = cp.ConnectSelection();
                double y3 = cp.ConnectSelection();

                path.RelativeCurveTo(x1, y1, x2, y2, x3, y3);
            }

            double xMove = cp.ConnectSelection();
            double yMove = cp.ConnectSelection();

            path.RelativeLineTo(xMove, yMove);
            cp.TestNetwork();
        }

        /// <summary>
        /// Lines are drawn while eight or more operands remain, leaving six for the final curve; 10
        /// operands give two lines and then a curve.
        /// </summary>
        private void RLineCurve(XmlFileInvoker cp, GraphicPath path)
        {
            for (; (cp.ReduceConfig >= 8); )
            {
                double xMove = cp.ConnectSelection();
                double yMove = cp.ConnectSelection();

                path.RelativeLineTo(xMove, yMove);
            }

            double x1 = cp.ConnectSelection();
            double y1 = cp.ConnectSelection();
            double x2 = cp.ConnectSelection();
            double y2 = cp.ConnectSelection();
            double x3 = cp.ConnectSelection();
            double y3 = cp.ConnectSelection();

            path.RelativeCurveTo(x1, y1, x2, y2, x3, y3);
            cp.TestNetwork();
        }

        /// <summary>
        /// Each group of four is (dya, dxb, dyb, dyc), so the curve starts and ends vertically. An
        /// odd count adds a leading dx to the first curve only, because val is reset after each
        /// curve; 5 operands give one such curve.
        /// </summary>
        private void VVCurveTo(XmlFileInvoker cp, GraphicPath path)
        {
            double val = 0;

            if ((cp.ReduceConfig % 2) == 1)
            {
                val = cp.ConnectSelection();
            }

            for (; (cp.ReduceConfig >= 4); )
            {
                double x1 = cp.ConnectSelection();
                double y1 = cp.ConnectSelection();
                double x2 = cp.ConnectSelection();
                double y2 = cp.ConnectSelection();

                path.RelativeCurveTo(val, x1, y1, x2, 0.0, y2);
                val = 0.0;
            }

            cp.TestNetwork();
        }

        /// <summary>
        /// Horizontal counterpart of VVCurveTo: each group (dxa, dxb, dyb, dxc) ends with no y
        /// change, and an odd leading value becomes the first curve's dy1.
        /// </summary>
        private void HHCurveTo(XmlFileInvoker cp, GraphicPath path)
        {
            double val = 0;

            if ((cp.ReduceConfig % 2) == 1)
            {
                val = cp.ConnectSelection();
            }

            for (; (cp.ReduceConfig >= 4); )
            {
                double x1 = cp.ConnectSelection();
                double y1 = cp.ConnectSelection();
                double x2 = cp.ConnectSelection();
                double y2 = cp.ConnectSelection();

                path.RelativeCurveTo(x1, val, y1, x2, y2, 0.0);
                val = 0.0;
            }

            cp.TestNetwork();
        }

        /// <summary>
        /// The operand count picks the form. 4 or 5 plus a multiple of 8 begins with a lone
        /// vertical-start curve. A multiple of 8, or one more, uses vertical-then-horizontal pairs
        /// only. Any other count draws nothing. An odd count's extra value is popped from the top
        /// just before the last curve and becomes that curve's final off-axis delta.
        /// </summary>
        private void VHCurveTo(XmlFileInvoker cp, GraphicPath path)
        {
            int count = cp.ReduceConfig;

            if ((((count - 4) % 8) == 0) || (((count - 4) % 8) == 1))
            {

                double x3 = 0.0;

                // Only a total of exactly 5 gives the lone curve the extra value; with larger
                // counts the extra value goes to the loop's last curve.
                if (count == 5)
                {
                    x3 = cp.ReduceStub();
                }

                // C# evaluates arguments left to right, so the four ConnectSelection calls read
                // their operands in stored order.
                path.RelativeCurveTo(0.0, cp.ConnectSelection(), cp.ConnectSelection(), cp.ConnectSelection(), cp.ConnectSelection(), x3);

                x3 = 0.0;

                // For 13 operands, the first curve uses 4 and leaves 9. The loop's
                // horizontal-start curve uses 4 and leaves 5, the check sees 5 and pops the extra
                // value, and the vertical-start curve uses the last 4.
                for (; cp.ReduceConfig >= 8; )
                {

                    path.RelativeCurveTo(cp.ConnectSelection(), 0.0, cp.ConnectSelection(), cp.ConnectSelection(), 0.0, cp.ConnectSelection());

                    if (cp.ReduceConfig == 5)
                    {
                        x3 = cp.ReduceStub();
                    }
                    else
                    {
                        x3 = 0.0;
                    }

                    path.RelativeCurveTo(0.0, cp.ConnectSelection(), cp.ConnectSelection(), cp.ConnectSelection(), cp.ConnectSelection(), x3);
                }
            }
            else if (((count % 8) == 0) || ((count % 8) == 1))
            {
                // With 9 operands, the first curve uses 4. The remaining 5 trigger the pop, and
                // the ninth value becomes the second curve's final x delta.
                double y3 = 0.0;

                for (; (cp.ReduceConfig >= 8); )
                {
                    path.RelativeCurveTo(0.0, cp.ConnectSelection(), cp.ConnectSelection(), cp.ConnectSelection(), cp.ConnectSelection(), 0.0);

                    if (cp.ReduceConfig == 5)
                    {
                        y3 = cp.ReduceStub();
                    }
                    else
                    {
                        y3 = 0.0;
                    }

                    path.RelativeCurveTo(cp.ConnectSelection(), 0.0, cp.ConnectSelection(), cp.ConnectSelection(), y3, cp.ConnectSelection());
                }
            }

            cp.TestNetwork();
        }

        /// <summary>
        /// Same structure as VHCurveTo with the orientations swapped: the lone or leading curve
        /// starts horizontally.
        /// </summary>
        private void HVCurveTo(XmlFileInvoker cp, GraphicPath path)
        {
            int count = cp.ReduceConfig;

            if ((((count - 4) % 8) == 0) || (((count - 4) % 8) == 1))
            {
                double x3 = 0.0;

                if (count == 5)
                {
                    x3 = cp.ReduceStub();
                }

                path.RelativeCurveTo(cp.ConnectSelection(), 0.0, cp.ConnectSelection(), cp.ConnectSelection(), x3, cp.ConnectSelection());

                x3 = 0.0;

                for (; cp.ReduceConfig >= 8; )
                {

                    path.RelativeCurveTo(0.0, cp.ConnectSelection(), cp.ConnectSelection(), cp.ConnectSelection(), cp.ConnectSelection(), 0.0);

                    if (cp.ReduceConfig == 5)
                    {
                        x3 = cp.ReduceStub();
                    }
                    else
                    {
                        x3 = 0.0;
                    }

                    path.RelativeCurveTo(cp.ConnectSelection(), 0.0, cp.ConnectSelection(), cp.ConnectSelection(), x3, cp.ConnectSelection());
                }
            }
            else if (((count % 8) == 0) || ((count % 8) == 1))
            {
                double y3 = 0.0;

                for (; (cp.ReduceConfig >= 8); )
                {
                    path.RelativeCurveTo(cp.ConnectSelection(), 0.0, cp.ConnectSelection(), cp.ConnectSelection(), 0.0, cp.ConnectSelection());

                    if (cp.ReduceConfig == 5)
                    {
                        y3 = cp.ReduceStub();
                    }
                    else
                    {
                        y3 = 0.0;
                    }

                    path.RelativeCurveTo(0.0, cp.ConnectSelection(), cp.ConnectSelection(), cp.ConnectSelection(), cp.ConnectSelection(), y3);
                }
            }

            cp.TestNetwork();
        }

        private void Flex(XmlFileInvoker cp, GraphicPath path)
        {
            double x1 = cp.ConnectSelection();
            double y1 = cp.ConnectSelection();
            double x2 = cp.ConnectSelection();
            double y2 = cp.ConnectSelection();
            double x3 = cp.ConnectSelection();
            double y3 = cp.ConnectSelection();

            path.RelativeCurveTo(x1, y1, x2, y2, x3, y3);

            x1 = cp.ConnectSelection();
            y1 = cp.ConnectSelection();
            x2 = cp.ConnectSelection();
            y2 = cp.ConnectSelection();
            x3 = cp.ConnectSelection();
            y3 = cp.ConnectSelection();

            path.RelativeCurveTo(x1, y1, x2, y2, x3, y3);
            cp.TestNetwork();

        }

        /// <summary>
        /// Operands in stored order are dx1, dx2, dy2, dx3, dx4, dx5, dx6, held here as x1, x2, x3,
        /// y1, y2, x4, y3. The first curve climbs by dy2, and the second applies -dy2, so the end
        /// returns to the starting height.
        /// </summary>
        private void HFlex(XmlFileInvoker cp, GraphicPath path)
        {
            double x1 = cp.ConnectSelection();
            double x2 = cp.ConnectSelection();
            double x3 = cp.ConnectSelection();
            double y1 = cp.ConnectSelection();
            double y2 = cp.ConnectSelection();
            double x4 = cp.ConnectSelection();
            double y3 = cp.ConnectSelection();

            path.RelativeCurveTo(x1, 0.0, x2, x3, y1, 0.0);
            path.RelativeCurveTo(y2, 0.0, x4, -x3, y3, 0.0);
            cp.TestNetwork();
        }

        /// <summary>
        /// Reads five (dx, dy) pairs, then d6. When the summed horizontal travel exceeds the
        /// vertical, d6 is the final x delta and the y delta is -dy; otherwise d6 is the final y
        /// delta and the x delta is -dx. For example, sums dx = 100 and dy = 5 with d6 = 20 end
        /// with (20, -5).
        /// </summary>
        private void Flex1(XmlFileInvoker cp, GraphicPath path)
        {
            double xm0 = cp.ConnectSelection();
            double ym0 = cp.ConnectSelection();
            double xm1 = cp.ConnectSelection();
            double ym1 = cp.ConnectSelection();
            double xm2 = cp.ConnectSelection();
            double ym2 = cp.ConnectSelection();
            double xm3 = cp.ConnectSelection();
            double ym3 = cp.ConnectSelection();
            double xm4 = cp.ConnectSelection();
            double ym4 = cp.ConnectSelection();
            double dx = (xm0 + xm1 + xm2 + xm3 + xm4);
            double dy = (ym0 + ym1 + ym2 + ym3 + ym4);
            double xend = cp.ConnectSelection();
            double x3 = -dx;
            double y3 = -dy;

            if (Math.Abs(dx) > Math.Abs(dy))
            {
                x3 = xend;
            }
            else
            {
                y3 = xend;
            }

            path.RelativeCurveTo(xm0, ym0, xm1, ym1, xm2, ym2);
            path.RelativeCurveTo(xm3, ym3, xm4, ym4, x3, y3);
            cp.TestNetwork();
        }

        /// <summary>
        /// Operands are dx1, dy1, dx2, dy2, dx3, dx4, dx5, dy5, dx6. The final y delta -(dy1 + dy2
        /// + dy5) cancels all vertical travel: dy1 = 3, dy2 = 4, dy5 = -2 give -5.
        /// </summary>
        private void HFlex1(XmlFileInvoker cp, GraphicPath path)
        {
            double x1 = cp.ConnectSelection();
            double x2 = cp.ConnectSelection();
            double y1 = cp.ConnectSelection();
            double y2 = cp.ConnectSelection();
            double x3 = cp.ConnectSelection();
            double x4 = cp.ConnectSelection();
            double x5 = cp.ConnectSelection();
            double y3 = cp.ConnectSelection();
            double y4 = cp.ConnectSelection();

            path.RelativeCurveTo(x1, x2, y1, y2, x3, 0.0);
            path.RelativeCurveTo(x4, 0.0, x5, y3, y4, -(x2 + y2 + y3));
            cp.TestNetwork();
        }

        /// <summary>
        /// Draws a composite, base outline first and then the accent, into the same path. This
        /// happens only when four or more operands exist and both codes resolve to programs;
        /// otherwise nothing is drawn.
        /// </summary>
        private void EndChar(int charsLength, XmlFileInvoker reader, ref int hintCount, GraphicPath path)
        {
            byte[] accentProgram;
            byte[] baseProgram;
            double offsetX;
            double offsetY;

            ReadCompositeOperands(reader, out accentProgram, out baseProgram, out offsetX, out offsetY);

            if (accentProgram != null && baseProgram != null)
            {
                this.RunNested(baseProgram, charsLength, reader, ref hintCount, path);
                // The absolute move makes the accent's relative moves start at (offsetX, offsetY)
                // rather than where the base outline ended.
                path.MoveTo(offsetX, offsetY);
                // Resetting the count lets the accent compute its own mask byte lengths without
                // the base's stems.
                hintCount = 0;
                this.RunNested(accentProgram, charsLength, reader, ref hintCount, path);
            }
        }

        /// <summary>
        /// Once ten levels are active the program is silently skipped, which bounds recursion
        /// through self-calling subroutines. The finally block restores the depth even if the
        /// nested run throws.
        /// </summary>
        private void RunNested(byte[] cs, int charsLength, XmlFileInvoker reader, ref int hintCount, GraphicPath path)
        {
            if (nestingDepth >= MaxNestingDepth)
            {
                return;
            }

            nestingDepth++;
            try
            {
                this.Execute(cs, charsLength, reader, ref hintCount, path);
            }
            finally
            {
                nestingDepth--;
            }
        }

        /// <summary>
        /// Outputs stay null and zero with fewer than four operands. Extra values are discarded
        /// from the front until four remain, so with 5 operands the first is dropped.
        /// </summary>
        private void ReadCompositeOperands(XmlFileInvoker reader, out byte[] accentProgram, out byte[] baseProgram, out double offsetX, out double offsetY)
        {
            int accentCode = 0;
            int baseCode = 0;
            accentProgram = baseProgram = null;
            offsetX = offsetY = 0.0;

            if (reader.ReduceConfig >= 4)
            {
                while (reader.ReduceConfig >= 5)
                {
                    double arg = reader.ConnectSelection();
                }

                offsetX = reader.ConnectSelection();
                offsetY = reader.ConnectSelection();

                baseCode = (int)reader.ConnectSelection();
                accentCode = (int)reader.ConnectSelection();

                // Codes go through DeleteAspect before SortDrive; a null program from either
                // lookup cancels the composite.
                accentCode = font.DeleteAspect(accentCode);
                accentProgram = font.SortDrive(accentCode);

                baseCode = font.DeleteAspect(baseCode);
                baseProgram = font.SortDrive(baseCode);
            }
        }

        /// <summary>
        /// The index is the last stored operand. A null program from ChangePath means nothing runs.
        /// </summary>
        private void CallSubr(int charsLength, XmlFileInvoker reader, ref int hintCount, GraphicPath path)
        {
            int subrIndex = (int)reader.ReduceStub();
            byte[] cs = font.ChangePath(charsLength, subrIndex, true);

            if (cs != null)
            {
                this.RunNested(cs, charsLength, reader, ref hintCount, path);
            }
        }

        private void CallGSubr(int charsLength, XmlFileInvoker reader, ref int hintCount, GraphicPath path)
        {
            int globalSubrIndex = (int)reader.ReduceStub();
            byte[] cs = font.ClearBuilder(globalSubrIndex, true);

            if (cs != null)
            {
                this.RunNested(cs, charsLength, reader, ref hintCount, path);
            }
        }

        private void And(XmlFileInvoker cp)
        {
            double x2 = cp.ReduceStub();
            double x1 = cp.ReduceStub();

            if ((x1 == 0) || (x2 == 0))
            {
                cp.SearchControl(0.0);
            }
            else
            {
                cp.SearchControl(1.0);
            }
        }

        private void Or(XmlFileInvoker cp)
        {
            double x2 = cp.ReduceStub();
            double x1 = cp.ReduceStub();

            if ((x1 != 0) || (x2 != 0))
            {
                cp.SearchControl(1.0);
            }
            else
            {
                cp.SearchControl(0.0);
            }
        }

        private void Not(XmlFileInvoker cp)
        {
            double x = cp.ReduceStub();

            if (x == 0)
            {
                cp.SearchControl(1.0);
            }
            else
            {
                cp.SearchControl(0.0);
            }
        }

        private void Eq(XmlFileInvoker cp)
        {
            double y = cp.ReduceStub();
            double x = cp.ReduceStub();

            if (x != y)
            {
                cp.SearchControl(0.0);
            }
            else
            {
                cp.SearchControl(1.0);
            }
        }

        /// <summary>
        /// Pops v2, v1, s2 and s1, top first. For example, with s1 = 10, s2 = 20 and v1 = v2 = 3,
        /// it pushes 10.
        /// </summary>
        private void IfElse(XmlFileInvoker cp)
        {
            double v2 = cp.ReduceStub();
            double v1 = cp.ReduceStub();
            double s2 = cp.ReduceStub();
            double s1 = cp.ReduceStub();

            if (v1 <= v2)
            {
                cp.SearchControl(s1);
            }
            else
            {
                cp.SearchControl(s2);
            }
        }

        /// <summary>
        /// The int cast truncates, so an index of 2.9 writes slot 2. An index outside 0-63 discards
        /// the value.
        /// </summary>
        private void Put(XmlFileInvoker cp)
        {
            int i = (int)cp.ReduceStub();
            double v = cp.ReduceStub();

            if ((i >= 0) && (i < transientArray.Length))
            {
                transientArray[i] = v;
            }
        }

        /// <summary>
        /// An out-of-range index pushes nothing, so the operand count drops by one.
        /// </summary>
        private void Get(XmlFileInvoker cp)
        {
            int i = (int)cp.ReduceStub();

            if ((i >= 0) && (i < transientArray.Length))
            {
                cp.SearchControl(transientArray[i]);
            }
        }

        private void Abs(XmlFileInvoker cp)
        {
            double x = cp.ReduceStub();
            cp.SearchControl(Math.Abs(x));
        }

        private void Add(XmlFileInvoker cp)
        {
            double x2 = cp.ReduceStub();
            double x1 = cp.ReduceStub();
            cp.SearchControl(x1 + x2);
        }

        private void Sub(XmlFileInvoker cp)
        {
            double x2 = cp.ReduceStub();
            double x1 = cp.ReduceStub();
            cp.SearchControl(x1 - x2);
        }

        /// <summary>
        /// Division by zero pushes 0, keeping later coordinates finite.
        /// </summary>
        private void Div(XmlFileInvoker cp)
        {
            double x2 = cp.ReduceStub();
            double x1 = cp.ReduceStub();

            if (x2 == 0)
            {
                cp.SearchControl(0.0);
            }
            else
            {
                cp.SearchControl(x1 / x2);
            }
        }

        private void Neg(XmlFileInvoker cp)
        {
            double x = cp.ReduceStub();
            cp.SearchControl(-x);
        }

        /// <summary>
        /// Pushes a value in (0, 1]: NextDouble narrowed to float, with an exact 0 replaced by 1. A
        /// new Random is created on each call.
        /// </summary>
        private void PushRandom(XmlFileInvoker cp)
        {
            Random rand = new Random();
            double val = (float)rand.NextDouble();

            if (val == 0)
            {
                val = 1.0;
            }

            cp.SearchControl(val);
        }

        private void Mul(XmlFileInvoker cp)
        {
            double x1 = cp.ReduceStub();
            double x2 = cp.ReduceStub();
            cp.SearchControl(x1 * x2);
        }

        /// <summary>
        /// Negative input is clamped so the result is 0 rather than NaN.
        /// </summary>
        private void Sqrt(XmlFileInvoker cp)
        {
            double x = cp.ReduceStub();

            if (x < 0)
            {
                x = 0;
            }

            cp.SearchControl((float)Math.Sqrt(x));
        }

        private void Drop(XmlFileInvoker cp)
        {
            cp.ReduceStub();
        }

        private void Exch(XmlFileInvoker cp)
        {
            double y = cp.ReduceStub();
            double x = cp.ReduceStub();

            cp.SearchControl(y);
            cp.SearchControl(x);
        }

        /// <summary>
        /// After n is removed, this copies the element n places below the top, read at index
        /// ReduceConfig - n - 1. With [a, b, c] stored, n = 0 copies c and n = 2 copies a, and an
        /// out-of-range n copies the top.
        /// </summary>
        private void Index(XmlFileInvoker cp)
        {
            int n = (int)cp.ReduceStub();

            if ((n < 0) || (n >= cp.ReduceConfig))
            {
                n = 0;
            }

            cp.SearchControl(cp[cp.ReduceConfig - n - 1]);
        }

        /// <summary>
        /// The top value is the shift and the next is the element count. A count of zero or less
        /// leaves the stack as it is after the two pops.
        /// </summary>
        private void Roll(XmlFileInvoker cp)
        {
            int j = (int)cp.ReduceStub();
            int n = (int)cp.ReduceStub();

            if (n > 0)
            {
                cp.AttachView(n, j);
            }
        }

        private void Dup(XmlFileInvoker cp)
        {
            cp.SearchControl(cp.ShowStream());
        }

        private const int MaxNestingDepth = 10;

        /// <summary>
        /// Backs Put and Get; PrintReference does not reset it between glyphs.
        /// </summary>
        private double[] transientArray;
        private ClientQueue font;
        private byte[] buffer;
        /// <summary>
        /// Counts active RunNested levels and returns to zero when the outermost run ends.
        /// </summary>
        private int nestingDepth;
    }
}
