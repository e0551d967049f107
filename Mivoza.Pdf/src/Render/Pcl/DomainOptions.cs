/*
 * Decodes a glyph's charstring bytes into drawing calls on a GraphicPath, then scales the path
 * into a GlyphDefinition. BuildGlyph fetches the bytes from the PackageScope, resets the per-glyph
 * flex and nesting state, and runs Execute with two new XmlFileInvoker instances. The first
 * receives every decoded number and supplies operator operands; the second carries values that the
 * 12 16 escape hands to SearchControl and the 12 17 escape moves back to the first. Execute and
 * the operator helpers share flexPoints, flexPointIndex, collectingFlexPoints and subrNesting, and
 * CallSubr and Seac re-enter Execute with the same two invokers and path.
 */
using System;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Fonts.TrueType;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.Core.Fonts;

namespace Mivoza.Pdf.Render.Pcl
{
    /// <summary>
    /// Interprets a compact charstring outline program for one glyph and builds its path. State
    /// fields are reset per glyph in BuildGlyph; the 7-slot point buffer and the flag/counter pair
    /// are only used between the case 1 and case 0 operations of the 12 16 escape.
    /// </summary>
    class DomainOptions
    {
        byte[] timerList;
        /// <summary>
        /// Supplies charstrings and subroutines by number, and UnitsPerEm for the final scaling in
        /// BuildGlyph.
        /// </summary>
        PackageScope font;
        /// <summary>
        /// Storage for Put and Get; both ignore an index outside 0 to 63.
        /// </summary>
        double[] transientArray;
        /// <summary>
        /// Set by other-subroutine 1 and cleared by 0; while it is set, the move operators record
        /// their deltas in flexPoints instead of moving the path.
        /// </summary>
        bool collectingFlexPoints;
        PdfPoint[] flexPoints;
        /// <summary>
        /// Slot that the next move writes during flex collection; other-subroutine 2 advances it,
        /// and other-subroutine 0 draws only when it equals 7, that is after seven advances.
        /// </summary>
        int flexPointIndex;
        /// <summary>
        /// Depth of nested Execute calls from CallSubr and Seac combined; a call that would pass
        /// MaxSubrNesting is skipped, so a subroutine that calls itself stops after ten levels.
        /// </summary>
        int subrNesting;
        const int MaxSubrNesting = 10;

        internal DomainOptions(PackageScope timerList)
        {
            font = timerList;
            this.timerList = new byte[32];
            transientArray = new double[64];
            flexPoints = new PdfPoint[7];
        }
        internal GlyphDefinition BuildGlyph(int timerList)
        {
            GlyphDefinition a = new GlyphDefinition();
            // A code of 256 or more, or one with no charstring, yields an empty GlyphDefinition
            // rather than null.
            if (timerList >= 256)
            {
                return a;
            }
            byte[] b = font.GetCharString(timerList);
            if (b != null)
            {
                // These fields outlive each Execute call, so without this reset a glyph that ended
                // mid-flex or mid-call would change how the next glyph is drawn.
                collectingFlexPoints = false;
                flexPointIndex = 0;
                subrNesting = 0;
                // The Start item's two coordinates default to zero, giving the path its starting
                // point before any relative operator runs.
                GraphicPath c = new GraphicPath(new GraphicPathItem() { ItemType = GraphicPathItemType.Start, Points = new double[2] });
                // Both invokers are new for each glyph, so no operand or 12 16 result leaks
                // between glyphs.
                Execute(b, 0, new XmlFileInvoker(), new XmlFileInvoker(), c);
                // Scales from the font's outline units by the reciprocal of UnitsPerEm; with a
                // value of 1000, a coordinate of 500 becomes 0.5.
                PdfMatrix d = new PdfMatrix(1 / font.UnitsPerEm, 0, 0, 1 / font.UnitsPerEm, 0, 0);
                // Scaling happens once, after the whole program, so every operator and Seac offset
                // works in outline units.
                c.Transform(d);
                a.SelectAssistant.Add(c);
            }
            return a;
        }
        /// <summary>
        /// Reads the bytes left to right with d as cursor: 32 to 246 are one-byte numbers, 247 to
        /// 254 two-byte numbers, 28 and 255 multi-byte numbers, and every other byte an operator;
        /// numbers go to lockID through SearchControl, and a number or escape that consumes extra
        /// bytes advances d past them.
        /// </summary>
        void Execute(byte[] timerList, int lineID, XmlFileInvoker lockID, XmlFileInvoker filterLength, GraphicPath logAvailable)
        {
            bool a = true;
            int b = 0;
            double c = 0;
            for (int d = 0; d < timerList.Length; d++)
            {
                b = timerList[d];
                if (b >= 32 && b <= 246)
                {
                    // One-byte numbers are centred on 139: byte 139 gives 0, 32 gives -107 and 246
                    // gives 107.
                    c = b - 139;
                    lockID.SearchControl(c);
                }
                else if (b >= 247 && b <= 250)
                {
                    // If the second byte is missing, TestNetwork is called and this whole Execute
                    // call ends.
                    if (d + 1 < timerList.Length)
                    {
                        int e = timerList[d + 1];
                        // For example 247,0 gives 108, and 250,255 gives 3*256 + 255 + 108 = 1131.
                        c = (b - 247) * 256 + e + 108;
                        lockID.SearchControl(c);
                        d++;
                    }
                    else
                    {
                        lockID.TestNetwork();
                        return;
                    }
                }
                else if (b >= 251 && b <= 254)
                {
                    if (d + 1 < timerList.Length)
                    {
                        int f = timerList[d + 1];
                        // The negative mirror of the range above: 251,0 gives -108, and 254,255
                        // gives -3*256 - 255 - 108 = -1131.
                        c = -(b - 251) * 256 - f - 108;
                        lockID.SearchControl(c);
                        d++;
                    }
                    else
                    {
                        lockID.TestNetwork();
                        return;
                    }
                }
                else
                {
                    switch (b)
                    {
                        case 1:
                            // Operators 1 and 18 both go to HStem.
                            HStem(lockID);
                            break;

                        case 2:
                            // Operator 2, and any byte below 32 not listed here, is skipped
                            // without touching the operands.
                            break;

                        case 3:
                            VStem(lockID);
                            break;

                        case 4:
                            VMoveTo(lockID, logAvailable, ref a);
                            break;

                        case 5:
                            RLineTo(lockID, logAvailable);
                            break;

                        case 6:
                            HLineTo(lockID, logAvailable);
                            break;

                        case 7:
                            VLineTo(lockID, logAvailable);
                            break;

                        case 8:
                            RRCurveTo(lockID, logAvailable);
                            break;

                        case 9:
                            ClosePath(lockID, logAvailable);
                            break;

                        case 10:
                            // lineID is passed through unchanged, so nested calls receive the same
                            // value as this one.
                            CallSubr(lineID, lockID, filterLength, logAvailable);
                            break;

                        case 11:
                            Return();
                            break;

                        case 12:
                            // An escape byte at the very end of the bytes ends Execute after
                            // TestNetwork.
                            if (d + 1 >= timerList.Length)
                            {
                                lockID.TestNetwork();
                                return;
                            }
                            byte g = timerList[d + 1];
                            switch (g)
                            {
                                case 1:
                                    VStem3(lockID);
                                    break;

                                case 2:
                                    HStem3(lockID);
                                    break;

                                case 3:
                                case 4:
                                case 5:
                                    // Escape codes 3, 4 and 5, like unlisted escape codes, do
                                    // nothing, but their second byte is still skipped below.
                                    break;

                                case 6:
                                    Seac(lockID, filterLength, logAvailable);
                                    break;

                                case 7:
                                    Sbw(lockID, logAvailable);
                                    break;

                                case 12:
                                    Div(lockID);
                                    break;

                                case 16:
                                    CallOtherSubr(lockID, filterLength, logAvailable);
                                    break;

                                case 17:
                                    Pop(lockID, filterLength);
                                    break;

                                case 33:
                                    SetCurrentPoint(lockID, logAvailable);
                                    break;
                            }
                            // Skips the second escape byte whatever its value, so an unknown
                            // escape is never read as a separate operator.
                            d++;
                            break;

                        case 13:
                            Hsbw(lockID, logAvailable);
                            break;

                        case 14:
                            // EndChar closes the path but the loop continues, so any bytes after
                            // operator 14 are still interpreted.
                            EndChar(lockID, logAvailable);
                            break;

                        case 18:
                            HStem(lockID);
                            break;

                        case 21:
                            RMoveTo(lockID, logAvailable, ref a);
                            break;

                        case 22:
                            HMoveTo(lockID, logAvailable, ref a);
                            break;

                        case 28:
                            if (d + 2 < timerList.Length)
                            {
                                // The cast to short sign-extends the two big-endian bytes:
                                // 0xFF,0xFE gives -2, and 0x01,0x00 gives 256.
                                c = (short)((timerList[d + 1] << 8) + timerList[d + 2]);
                                lockID.SearchControl(c);
                                d += 2;
                            }
                            else
                            {
                                // With too few bytes, TestNetwork is called and the loop goes on
                                // to the next byte, unlike the two-byte forms, which end Execute.
                                lockID.TestNetwork();
                            }
                            break;

                        case 30:
                            VHCurveTo(lockID, logAvailable);
                            break;

                        case 31:
                            HVCurveTo(lockID, logAvailable);
                            break;

                        case 255:
                            if (d + 4 < timerList.Length)
                            {
                                // Four big-endian bytes in int arithmetic: 0,0,1,0 gives 256, and
                                // a first byte of 128 or more gives a negative value because the
                                // shift sets the sign bit.
                                c = (timerList[d + 1] << 24) + (timerList[d + 2] << 16) + (timerList[d + 3] << 8) + timerList[d + 4];
                            }
                            else
                            {
                                lockID.TestNetwork();
                                // The break leaves d unchanged, so the remaining bytes are then
                                // read as ordinary bytes.
                                break;
                            }
                            lockID.SearchControl(c);
                            d += 4;
                            break;

                        default:
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Hint operators only read their operands and call TestNetwork; they never change the
        /// path.
        /// </summary>
        void HStem(XmlFileInvoker timerList)
        {
            double a = timerList.ReduceStub();
            timerList.ReduceStub();
            timerList.TestNetwork();
        }
        /// <summary>
        /// Reads six values and draws nothing.
        /// </summary>
        void HStem3(XmlFileInvoker timerList)
        {
            double a = timerList.ReduceStub();
            double b = timerList.ReduceStub();
            timerList.ReduceStub();
            double c = timerList.ReduceStub();
            double d = timerList.ReduceStub();
            double e = timerList.ReduceStub();
            timerList.TestNetwork();
        }
        void VStem(XmlFileInvoker timerList)
        {
            double a = timerList.ReduceStub();
            timerList.ReduceStub();
            timerList.TestNetwork();
        }
        void VStem3(XmlFileInvoker timerList)
        {
            double a = timerList.ReduceStub();
            double b = timerList.ReduceStub();
            double c = timerList.ReduceStub();
            timerList.ReduceStub();
            double d = timerList.ReduceStub();
            double e = timerList.ReduceStub();
            timerList.TestNetwork();
        }
        /// <summary>
        /// Returns the number of mask bytes for lineID hints, ((n - 1) / 8) + 1, so 8 hints need 1
        /// byte, 9 need 2 and 0 gives 0; when ReduceConfig is above zero, VStem reads two values
        /// first.
        /// </summary>
        int HintMask(XmlFileInvoker timerList, ref int lineID, ref bool lockID)
        {
            int a = 0;
            if (timerList.ReduceConfig > 0)
            {
                VStem(timerList);
            }
            if (lineID > 0)
            {
                a = ((lineID - 1) / 8) + 1;
            }
            timerList.TestNetwork();
            return a;
        }
        /// <summary>
        /// Same byte-count rule as HintMask.
        /// </summary>
        int CntrMask(XmlFileInvoker timerList, ref int lineID, ref bool lockID)
        {
            int a = 0;
            if (timerList.ReduceConfig > 0)
            {
                VStem(timerList);
            }
            if (lineID > 0)
            {
                a = ((lineID - 1) / 8) + 1;
            }
            timerList.TestNetwork();
            return a;
        }
        /// <summary>
        /// Reads two values and leaves the path as it is.
        /// </summary>
        void SetCurrentPoint(XmlFileInvoker timerList, GraphicPath lineID)
        {
            double a = timerList.ReduceStub();
            double b = timerList.ReduceStub();
            timerList.TestNetwork();
        }
        /// <summary>
        /// Of the two values read, only the second is used, as the path's x offset through
        /// SetOffset with y 0.
        /// </summary>
        void Hsbw(XmlFileInvoker timerList, GraphicPath lineID)
        {
            double b = timerList.ReduceStub();
            double a = timerList.ReduceStub();
            lineID.SetOffset(a, 0);
            timerList.TestNetwork();
        }
        /// <summary>
        /// Of the four values read, the fourth becomes the x offset and the third the y offset; the
        /// first two are not used.
        /// </summary>
        void Sbw(XmlFileInvoker timerList, GraphicPath lineID)
        {
            double c = timerList.ReduceStub();
            double d = timerList.ReduceStub();
            double a = timerList.ReduceStub();
            double b = timerList.ReduceStub();
            lineID.SetOffset(b, a);
            timerList.TestNetwork();
        }
        /// <summary>
        /// The second value read is dx and the first is dy. During flex collection, a slot below 7
        /// stores the delta and the path does not move; at 7 or above, the path moves as usual.
        /// </summary>
        void RMoveTo(XmlFileInvoker timerList, GraphicPath lineID, ref bool lockID)
        {
            double a = timerList.ReduceStub();
            double b = timerList.ReduceStub();
            if (collectingFlexPoints && flexPointIndex >= 0)
            {
                if (flexPointIndex < 7)
                {
                    flexPoints[flexPointIndex] = new PdfPoint() { X = b, Y = a };                    
                }
                else
                {
                    lineID.RelativeMoveTo(b, a);
                }
            }
            else
            {
                lineID.RelativeMoveTo(b, a);
            }
            timerList.TestNetwork();
        }

        /// <summary>
        /// Same scheme as RMoveTo with dy fixed at 0.
        /// </summary>
        void HMoveTo(XmlFileInvoker timerList, GraphicPath lineID, ref bool lockID)
        {
            double a = timerList.ReduceStub();
            if (collectingFlexPoints)
            {
                if (flexPointIndex >= 0 && flexPointIndex < 7)
                {
                    flexPoints[flexPointIndex] = new PdfPoint() { X = (float)a, Y = 0 };                    
                }
                else
                {
                    lineID.RelativeMoveTo(a, 0);
                }
            }
            else
            {
                lineID.RelativeMoveTo(a, 0);
            }
            timerList.TestNetwork();
        }
        /// <summary>
        /// Same scheme with dx fixed at 0; a flex slot of 7 or more falls through to a real move.
        /// </summary>
        void VMoveTo(XmlFileInvoker timerList, GraphicPath lineID, ref bool lockID)
        {
            double a = timerList.ReduceStub();
            if (collectingFlexPoints && flexPointIndex >= 0 && flexPointIndex < 7)
            {
                flexPoints[flexPointIndex] = new PdfPoint() { X = 0, Y = a };                
            }
            else
            {
                lineID.RelativeMoveTo(0, a);
            }
            timerList.TestNetwork();
        }

        /// <summary>
        /// The first value read is dy and the second is dx, matching the move operators.
        /// </summary>
        void RLineTo(XmlFileInvoker timerList, GraphicPath lineID)
        {
            double a = timerList.ReduceStub();
            double b = timerList.ReduceStub();
            lineID.RelativeLineTo(b, a);
            timerList.TestNetwork();
        }
        void HLineTo(XmlFileInvoker timerList, GraphicPath lineID)
        {
            double a = timerList.ReduceStub();
            lineID.RelativeLineTo(a, 0);
            timerList.TestNetwork();
        }
        void VLineTo(XmlFileInvoker timerList, GraphicPath lineID)
        {
            double a = timerList.ReduceStub();
            lineID.RelativeLineTo(0, a);
        }
        /// <summary>
        /// Values arrive last-argument first: reads of 6,5,4,3,2,1 give
        /// RelativeCurveTo(1,2,3,4,5,6), that is, two control-point deltas and then the end delta.
        /// </summary>
        void RRCurveTo(XmlFileInvoker timerList, GraphicPath lineID)
        {
            double a = timerList.ReduceStub();
            double b = timerList.ReduceStub();
            double c = timerList.ReduceStub();
            double d = timerList.ReduceStub();
            double e = timerList.ReduceStub();
            double f = timerList.ReduceStub();
            lineID.RelativeCurveTo(f, e, d, c, b, a);
            timerList.TestNetwork();
        }
        /// <summary>
        /// Reads through ConnectSelection in argument order: six-value curves while ReduceConfig is
        /// at least 8, then a final line from two values.
        /// </summary>
        void RCurveLine(XmlFileInvoker timerList, GraphicPath lineID)
        {
            while (timerList.ReduceConfig >= 8)
            {
                double a = timerList.ConnectSelection();
                double b = timerList.ConnectSelection();
                double c = timerList.ConnectSelection();
                double d = timerList.ConnectSelection();
                double e = timerList.ConnectSelection();
                double f = timerList.ConnectSelection();
                lineID.RelativeCurveTo(a, b, c, d, e, f);                
            }
            double g = timerList.ConnectSelection();
            double h = timerList.ConnectSelection();
            lineID.RelativeLineTo(g, h);
            timerList.TestNetwork();
        }
        /// <summary>
        /// Two-value lines while ReduceConfig is at least 8, then one curve from six values, all
        /// read in argument order.
        /// </summary>
        void RLineCurve(XmlFileInvoker timerList, GraphicPath lineID)
        {
            while (timerList.ReduceConfig >= 8)
            {
                double a = timerList.ConnectSelection();
                double b = timerList.ConnectSelection();
                lineID.RelativeLineTo(a, b);
                
            }
            double c = timerList.ConnectSelection();
            double d = timerList.ConnectSelection();
            double e = timerList.ConnectSelection();
            double f = timerList.ConnectSelection();
            double g = timerList.ConnectSelection();
            double h = timerList.ConnectSelection();
            lineID.RelativeCurveTo(c, d, e, f, g, h);
            timerList.TestNetwork();
        }
        /// <summary>
        /// An odd count supplies a leading value that becomes the first curve's first x delta and
        /// is zeroed for later curves; each group of four ends with a purely vertical delta, so
        /// 10,20,30,40,50 gives RelativeCurveTo(10,20,30,40,0,50).
        /// </summary>
        void VVCurveTo(XmlFileInvoker timerList, GraphicPath lineID)
        {
            double yzero = 0;
            if (timerList.ReduceConfig % 2 == 1)
            {
                yzero = timerList.ConnectSelection();
            }
            while (timerList.ReduceConfig >= 4)
            {
                double x1 = timerList.ConnectSelection();
                double y1 = timerList.ConnectSelection();
                double x2 = timerList.ConnectSelection();
                double y2 = timerList.ConnectSelection();
                lineID.RelativeCurveTo(yzero, x1, y1, x2, 0, y2);
                yzero = 0;
            }
            timerList.TestNetwork();
        }
        /// <summary>
        /// An odd count supplies a leading value used as the first curve's first y delta; each
        /// group of four ends horizontally, so 10,20,30,40,50 gives
        /// RelativeCurveTo(20,10,30,40,50,0).
        /// </summary>
        void HHCurveTo(XmlFileInvoker timerList, GraphicPath lineID)
        {
            double xzero = 0;
            if (timerList.ReduceConfig % 2 == 1)
            {
                xzero = timerList.ConnectSelection();
            }
            while (timerList.ReduceConfig >= 4)
            {
                double y1 = timerList.ConnectSelection();
                double x1 = timerList.ConnectSelection();
                double y2 = timerList.ConnectSelection();
                double x2 = timerList.ConnectSelection();
                lineID.RelativeCurveTo(y1, xzero, x1, y2, x2, 0);
                xzero = 0;
            }
            timerList.TestNetwork();
        }
        /// <summary>
        /// Starts vertically and ends horizontally; reads of 4,3,2,1 give
        /// RelativeCurveTo(0,1,2,3,4,0).
        /// </summary>
        void VHCurveTo(XmlFileInvoker timerList, GraphicPath lineID)
        {
            double a = timerList.ReduceStub();
            double b = timerList.ReduceStub();
            double c = timerList.ReduceStub();
            double d = timerList.ReduceStub();
            lineID.RelativeCurveTo(0, d, c, b, a, 0);
            timerList.TestNetwork();
        }
        /// <summary>
        /// Starts horizontally and ends vertically; reads of 4,3,2,1 give
        /// RelativeCurveTo(1,0,2,3,0,4).
        /// </summary>
        void HVCurveTo(XmlFileInvoker timerList, GraphicPath lineID)
        {
            double a = timerList.ReduceStub();
            double b = timerList.ReduceStub();
            double c = timerList.ReduceStub();
            double d = timerList.ReduceStub();
            lineID.RelativeCurveTo(d, 0, c, b, 0, a);
            timerList.TestNetwork();
        }
        /// <summary>
        /// Twelve values in argument order become two consecutive curves of six.
        /// </summary>
        void Flex(XmlFileInvoker timerList, GraphicPath lineID)
        {
            double a = timerList.ConnectSelection();
            double b = timerList.ConnectSelection();
            double c = timerList.ConnectSelection();
            double d = timerList.ConnectSelection();
            double e = timerList.ConnectSelection();
            double f = timerList.ConnectSelection();
            lineID.RelativeCurveTo(a, b, c, d, e, f);
            a = timerList.ConnectSelection();
            b = timerList.ConnectSelection();
            c = timerList.ConnectSelection();
            d = timerList.ConnectSelection();
            e = timerList.ConnectSelection();
            f = timerList.ConnectSelection();
            lineID.RelativeCurveTo(a, b, c, d, e, f);
            timerList.TestNetwork();
        }
        /// <summary>
        /// Seven values 1 to 7 give RelativeCurveTo(1,0,2,3,4,0) and then
        /// RelativeCurveTo(5,0,6,0,7,0); only the first curve's second control point leaves the
        /// baseline.
        /// </summary>
        void HFlex(XmlFileInvoker timerList, GraphicPath lineID)
        {
            double a = timerList.ConnectSelection();
            double b = timerList.ConnectSelection();
            double c = timerList.ConnectSelection();
            double d = timerList.ConnectSelection();
            double e = timerList.ConnectSelection();
            double f = timerList.ConnectSelection();
            double g = timerList.ConnectSelection();
            lineID.RelativeCurveTo(a, 0, b, c, d, 0);
            lineID.RelativeCurveTo(e, 0, f, 0, g, 0);
            timerList.TestNetwork();
        }
        void Flex1(XmlFileInvoker timerList, GraphicPath lineID)
        {
            double a = timerList.ConnectSelection();
            double b = timerList.ConnectSelection();
            double c = timerList.ConnectSelection();
            double d = timerList.ConnectSelection();
            double e = timerList.ConnectSelection();
            double f = timerList.ConnectSelection();
            double g = timerList.ConnectSelection();
            double h = timerList.ConnectSelection();
            double i = timerList.ConnectSelection();
            double j = timerList.ConnectSelection();
            // The x deltas and the y deltas of both curves are summed to decide which axis the
            // final value k moves along.
            double index = a + c + e + g + i;
            double value = b + d + f + h + j;
            double k = timerList.ConnectSelection();
            double yzero = 0;
            double xzero = 0;
            // When the x sum dominates, k is the last x delta and the last y delta is 0; otherwise
            // the reverse. For example, x deltas of 10 each (sum 50) against y deltas summing to 0
            // put k on x.
            if (System.Math.Abs(index) > System.Math.Abs(value))
            {
                yzero = k;
            }
            else
            {
                xzero = k;
            }
            lineID.RelativeCurveTo(a, b, c, d, e, f);
            lineID.RelativeCurveTo(g, h, i, j, yzero, xzero);
            timerList.TestNetwork();
        }
        /// <summary>
        /// Nine values 1 to 9 give RelativeCurveTo(1,2,3,4,5,0) and then
        /// RelativeCurveTo(6,0,7,8,9,0), so both curves end level with their start.
        /// </summary>
        void HFlex1(XmlFileInvoker timerList, GraphicPath lineID)
        {
            double a = timerList.ConnectSelection();
            double b = timerList.ConnectSelection();
            double c = timerList.ConnectSelection();
            double d = timerList.ConnectSelection();
            double e = timerList.ConnectSelection();
            double f = timerList.ConnectSelection();
            double g = timerList.ConnectSelection();
            double h = timerList.ConnectSelection();
            double i = timerList.ConnectSelection();
            lineID.RelativeCurveTo(a, b, c, d, e, 0);
            lineID.RelativeCurveTo(f, 0, g, h, i, 0);
            timerList.TestNetwork();
        }
        void ClosePath(XmlFileInvoker timerList, GraphicPath lineID)
        {
            lineID.ClosePath();
        }
        void EndChar(XmlFileInvoker timerList, GraphicPath lineID)
        {
            lineID.ClosePath();
        }
        /// <summary>
        /// Runs two charstrings into the same path: first the one selected by the third operand,
        /// then, after an absolute MoveTo to the first two operands, the one selected by the
        /// fourth. Nothing is drawn unless both exist, and the shared subrNesting limit applies.
        /// </summary>
        void Seac(XmlFileInvoker timerList, XmlFileInvoker lineID, GraphicPath lockID)
        {            
            byte[] a, b;
            double c, d;
            ReadSeacOperands(timerList, out a, out b, out c, out d);
            if (a != null)
            {
                if (b != null && subrNesting < MaxSubrNesting)
                {
                    subrNesting++;
                    Execute(b, 0, timerList, lineID, lockID);
                    lockID.MoveTo(c, d);
                    Execute(a, 0, timerList, lineID, lockID);
                    subrNesting--;
                }
            }
        }
        /// <summary>
        /// Needs at least four values; any values read while ReduceConfig stays at 5 or more are
        /// discarded, then the offsets and the two character codes are read in argument order. With
        /// fewer than four, both strings stay null and Seac draws nothing.
        /// </summary>
        void ReadSeacOperands(XmlFileInvoker timerList, out byte[] lineID, out byte[] lockID, out double filterLength, out double logAvailable)
        {
            int a = 0;
            int b = 0;
            filterLength = logAvailable = 0;
            lineID = lockID = null;
            if (timerList.ReduceConfig >= 4)
            {
                while (timerList.ReduceConfig >= 5)
                {
                    double c = timerList.ConnectSelection();
                }
                filterLength = timerList.ConnectSelection();
                logAvailable = timerList.ConnectSelection();
                b = (int)timerList.ConnectSelection();
                a = (int)timerList.ConnectSelection();
                lineID = this.font.GetCharString(a);
                lockID = this.font.GetCharString(b);
            }
        }
        /// <summary>
        /// Has no effect; a subroutine returns only when Execute runs out of its bytes, so any
        /// bytes after operator 11 are still interpreted.
        /// </summary>
        void Return()
        {
            // nothing
        }
        /// <summary>
        /// The subroutine number is consumed even when the subroutine is missing or the depth limit
        /// is reached, in which case the call is skipped.
        /// </summary>
        void CallSubr(int timerList, XmlFileInvoker lineID, XmlFileInvoker lockID, GraphicPath filterLength)
        {
            int a = (int)lineID.ReduceStub();
            byte[] b = this.font.GetSubroutine(a);
            if (b != null && subrNesting < MaxSubrNesting)
            {
                subrNesting++;
                Execute(b, timerList, lineID, lockID, filterLength);
                subrNesting--;
            }
        }
        void CallOtherSubr(XmlFileInvoker timerList, XmlFileInvoker lineID, GraphicPath lockID)
        {
            // The first value read selects the other-subroutine; the second is read and not used.
            int a = (int)timerList.ReduceStub();
            double n = timerList.ReduceStub();
            switch (a)
            {
                default:
                    // do nothing
                    break;

                // Ends flex collection: with all seven slots filled, it draws two curves, then
                // passes the two values read next to lineID so that following 12 17 operators
                // return them.
                case 0:
                    int b = (int)timerList.ReduceStub();
                    int c = (int)timerList.ReduceStub();
                    double d = timerList.ReduceStub();
                    if (flexPointIndex == 7)
                    {
                        double r0 = flexPoints[0].X;
                        double s0 = flexPoints[0].Y;
                        // Only the first curve's first control point adds the first two slots
                        // together; every other slot is used as stored.
                        double r1 = r0 + flexPoints[1].X;
                        double s1 = s0 + flexPoints[1].Y;
                        double r2 = flexPoints[2].X;
                        double s2 = flexPoints[2].Y;
                        double r3 = flexPoints[3].X;
                        double s3 = flexPoints[3].Y;
                        lockID.RelativeCurveTo(r1, s1, r2, s2, r3, s3);
                        double v3 = flexPoints[4].X;
                        double w3 = flexPoints[4].Y;
                        double v4 = flexPoints[5].X;
                        double w4 = flexPoints[5].Y;
                        double v5 = flexPoints[6].X;
                        double w5 = flexPoints[6].Y;
                        lockID.RelativeCurveTo(v3, w3, v4, w4, v5, w5);
                    }
                    // Collection ends even when fewer than seven slots were filled, in which case
                    // the gathered points are dropped without drawing.
                    collectingFlexPoints = false;
                    flexPointIndex = 0;
                    lineID.SearchControl(b);
                    lineID.SearchControl(c);
                    break;

                case 1:
                    collectingFlexPoints = true;
                    // Starts flex collection; each following move writes slot 0 until
                    // other-subroutine 2 advances the index.
                    flexPointIndex = 0;
                    break;
                
                case 2:
                    flexPointIndex++;
                    break;

                case 3:
                    // Hands 3 to lineID, so the next 12 17 returns 3 to the operands.
                    lineID.SearchControl(3);
                    break;
            }
        }
        /// <summary>
        /// Moves one value from lineID to timerList, or supplies 0 when lineID holds none, so the
        /// operand count grows by one either way.
        /// </summary>
        void Pop(XmlFileInvoker timerList, XmlFileInvoker lineID)
        {
            if (lineID.ReduceConfig > 0)
            {
                double a = lineID.ReduceStub();
                timerList.SearchControl(a);
            }
            else
            {
                timerList.SearchControl(0);
            }
        }
        /// <summary>
        /// And, Or, Not and Eq treat any nonzero value as true and hand back exactly 1 or 0.
        /// </summary>
        void And(XmlFileInvoker timerList)
        {
            double a = timerList.ReduceStub();
            double b = timerList.ReduceStub();
            if (b != 0 && a != 0)
            {
                timerList.SearchControl(1);
            }
            else
            {
                timerList.SearchControl(0);
            }
        }
        void Or(XmlFileInvoker timerList)
        {
            double a = timerList.ReduceStub();
            double b = timerList.ReduceStub();
            if (b != 0 || a != 0)
            {
                timerList.SearchControl(1);
            }
            else
            {
                timerList.SearchControl(0);
            }
        }
        void Not(XmlFileInvoker timerList)
        {
            double a = timerList.ReduceStub();
            if (a != 0)
            {
                timerList.SearchControl(0);
            }
            else
            {
                timerList.SearchControl(1);
            }
        }
        void Eq(XmlFileInvoker timerList)
        {
            double a = timerList.ReduceStub();
            double b = timerList.ReduceStub();
            if (b == a)
            {
                timerList.SearchControl(1);
            }
            else
            {
                timerList.SearchControl(0);
            }
        }
        /// <summary>
        /// Reads a, b, c, d and hands back d when b &lt;= a, otherwise c; reads of 1,2,3,4 give 3,
        /// since 2 &lt;= 1 is false.
        /// </summary>
        void IfElse(XmlFileInvoker timerList)
        {
            double a = timerList.ReduceStub();
            double b = timerList.ReduceStub();
            double c = timerList.ReduceStub();
            double d = timerList.ReduceStub();
            if (b <= a)
            {
                timerList.SearchControl(d);
            }
            else
            {
                timerList.SearchControl(c);
            }
        }
        /// <summary>
        /// The first value read is the index and the second the value to store.
        /// </summary>
        void Put(XmlFileInvoker timerList)
        {
            int a = (int)timerList.ReduceStub();
            double b = timerList.ReduceStub();
            if (a >= 0 && a < transientArray.Length)
            {
                transientArray[a] = b;
            }
        }
        /// <summary>
        /// For an out-of-range index nothing is handed back, so the operand count drops by one
        /// instead of staying level.
        /// </summary>
        void Get(XmlFileInvoker timerList)
        {
            int a = (int)timerList.ReduceStub();
            if (a >= 0 && a < transientArray.Length)
            {
                timerList.SearchControl(transientArray[a]);
            }
        }
        void Abs(XmlFileInvoker timerList)
        {
            double a = timerList.ReduceStub();
            timerList.SearchControl(System.Math.Abs(a));
        }
        void Add(XmlFileInvoker timerList)
        {
            double a = timerList.ReduceStub();
            double b = timerList.ReduceStub();
            timerList.SearchControl(b + a);
        }
        /// <summary>
        /// The first value read is subtracted from the second: reads of 3 then 10 give 7.
        /// </summary>
        void Sub(XmlFileInvoker timerList)
        {
            double a = timerList.ReduceStub();
            double b = timerList.ReduceStub();
            timerList.SearchControl(b - a);
        }
        /// <summary>
        /// The second value read is divided by the first: reads of 2 then 10 give 5, and a zero
        /// divisor gives 0 instead of an infinity.
        /// </summary>
        void Div(XmlFileInvoker timerList)
        {
            double a = timerList.ReduceStub();
            double b = timerList.ReduceStub();
            if (a == 0)
            {
                timerList.SearchControl(0);
            }
            else
            {
                timerList.SearchControl(b / a);
            }
        }
        void Neg(XmlFileInvoker timerList)
        {
            double a = timerList.ReduceStub();
            timerList.SearchControl(-a);
        }
        /// <summary>
        /// NextDouble can return 0, which is replaced by 1, so the value handed on is never 0.
        /// </summary>
        void PushRandom(XmlFileInvoker timerList)
        {
            Random a = new Random();
            double b = (float)a.NextDouble();
            if (b == 0)
            {
                b = 1;
            }
            timerList.SearchControl(b);
        }
        void Mul(XmlFileInvoker timerList)
        {
            double a = timerList.ReduceStub();
            double b = timerList.ReduceStub();
            timerList.SearchControl(b * a);
        }
        /// <summary>
        /// A negative input is clamped to 0, so the result is never NaN.
        /// </summary>
        void Sqrt(XmlFileInvoker timerList)
        {
            double a = timerList.ReduceStub();
            if (a < 0)
            {
                a = 0;
            }
            timerList.SearchControl((float)System.Math.Sqrt(a));
        }
        void Drop(XmlFileInvoker timerList)
        {
            double a = timerList.ReduceStub();
        }
        /// <summary>
        /// Hands the values back in the order read, which swaps them relative to their prior order.
        /// </summary>
        void Exch(XmlFileInvoker timerList)
        {
            double a = timerList.ReduceStub();
            double b = timerList.ReduceStub();
            timerList.SearchControl(a);
            timerList.SearchControl(b);
        }
        /// <summary>
        /// An index out of range falls back to 0; the value handed back is taken from position
        /// ReduceConfig - a - 1, so with ReduceConfig 5 and a = 1 it is element 3.
        /// </summary>
        void Index(XmlFileInvoker timerList)
        {
            int a = (int)timerList.ReduceStub();
            if (a < 0 || a >= timerList.ReduceConfig)
            {
                a = 0;
            }
            timerList.SearchControl(timerList[timerList.ReduceConfig - a - 1]);
        }
        /// <summary>
        /// The first value read is passed as the second argument of AttachView and the second as
        /// its first; nothing happens unless that second value is above 0.
        /// </summary>
        void Roll(XmlFileInvoker timerList)
        {
            int a = (int)timerList.ReduceStub();
            int b = (int)timerList.ReduceStub();
            if (b > 0)
            {
                timerList.AttachView(b, a);
            }
        }
        void Dup(XmlFileInvoker timerList)
        {
            timerList.SearchControl(timerList.ShowStream());
        }
    }
}
