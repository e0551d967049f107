/*
 * Converts TrueType glyph outlines into graphic paths scaled to a unit em square. BuildGlyph finds
 * a glyph's bytes through the font's OrderActivator offsets in its SearchWindow stream and reads
 * the contour count. A positive count goes to ReadSimpleGlyph; otherwise ReadCompositeGlyph reads
 * each component's transform and then calls ReadSimpleGlyph once per component. ReadSimpleGlyph
 * decodes flags and delta-encoded coordinates, and BuildPath turns the on-curve and off-curve
 * points into move, line and curve segments. All methods share the stream position and the scratch
 * buffer, so one instance must not build two glyphs at once.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Graphics.Fonts.TrueType;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.Core.Fonts;
using Mivoza.Pdf.Services;
using Mivoza.Pdf.Graphics;
using System.IO;

namespace Mivoza.Pdf.Render.Pcl
{
    /// <summary>
    /// Implements true type font glyph converter.
    /// </summary>
    internal class ComponentSite
    {

        /// <summary>
        /// Scratch bytes passed to every PdfNumberReader call that takes a buffer; reused across
        /// calls, never read between them.
        /// </summary>
        private byte[] buffer;
        /// <summary>
        /// Supplies the glyph byte stream, the per-glyph offset table and UnitsPerEm.
        /// </summary>
        private WindowStack font;

        internal ComponentSite(WindowStack font)
        {
            this.font = font;
            this.buffer = new byte[32];
        }

        internal GlyphDefinition BuildGlyph(int glyphIndex)
        {
            // Returned with no paths when any of the checks below fails.
            GlyphDefinition glyph = new GlyphDefinition();
            try
            {
                if (glyphIndex >= 0)
                {
                    if (font.OrderActivator != null)
                    {
                        // A glyph's length is the next offset minus its own, so the last table
                        // entry only marks the end of the final glyph.
                        if (glyphIndex < font.OrderActivator.Length - 1)
                        {
                            int start = font.OrderActivator[glyphIndex];
                            int end = font.OrderActivator[glyphIndex + 1];
                            // Ten bytes hold the contour count and four bounding-box shorts, so
                            // data of ten bytes or fewer, such as two equal offsets, gives an
                            // empty glyph.
                            if (end - start > 10)
                            {
                                font.SearchWindow.Seek(font.OrderActivator[glyphIndex], SeekOrigin.Begin);
                                short contourCount = PdfNumberReader.ReadShort(font.SearchWindow, buffer);
                                // Scales from font units to a unit square. With UnitsPerEm =
                                // 2048, a point at x = 1024 ends at 0.5.
                                PdfMatrix matrix = new PdfMatrix(1.0 / font.UnitsPerEm, 0, 0, 1.0 / font.UnitsPerEm, 0, 0);
                                // Zero or negative counts take the composite path, which expects
                                // the stream to sit just past the count read here.
                                if (contourCount > 0)
                                {
                                    font.SearchWindow.Seek(-2, SeekOrigin.Current);
                                    ReadSimpleGlyph(glyphIndex, glyph, null);
                                }
                                else
                                {
                                    ReadCompositeGlyph(glyph);
                                }

                                // Applied after every path is built, so composite offsets in font
                                // units are scaled together with the outline points.
                                for (int n = 0; n < glyph.SelectAssistant.Count; n++)
                                {
                                    glyph.SelectAssistant[n].Transform(matrix);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                // Any read or decode error drops all partial paths and yields an empty glyph.
                glyph = new GlyphDefinition();
            }

            return glyph;
        }

        /// <summary>
        /// Renders true type font glyph.
        /// </summary>
        /// <param name="glyphIndex">The glyph index.</param>
        /// <param name="glyph">The glyph rendering destination.</param>
        /// <param name="matrix">The transformation matrix, or null.</param>
        private void ReadSimpleGlyph(int glyphIndex, GlyphDefinition glyph, PdfMatrix matrix)
        {
            MemoryStream stream = font.SearchWindow;

            // Also guards component glyph indexes taken from a composite record.
            if (glyphIndex < 0 || glyphIndex >= font.OrderActivator.Length)
            {
                return;
            }

            // Re-seeks from the offset table, so the stream position on entry does not matter to
            // this method.
            font.SearchWindow.Seek(font.OrderActivator[glyphIndex], SeekOrigin.Begin);
            short contourCount = PdfNumberReader.ReadShort(font.SearchWindow, buffer);
            // These four shorts are the bounding box, read only to move past it.
            PdfNumberReader.ReadShort(font.SearchWindow, buffer);
            PdfNumberReader.ReadShort(font.SearchWindow, buffer);
            PdfNumberReader.ReadShort(font.SearchWindow, buffer);
            PdfNumberReader.ReadShort(font.SearchWindow, buffer);
            // Four extra points appended after the outline so they pass through the same offset
            // and matrix steps.
            PdfPoint[] phantomPoints = new PdfPoint[4] { new PdfPoint(), new PdfPoint(), new PdfPoint(), new PdfPoint() };
            int index = 0;
            // Each entry is the index of the last point of one contour; the counts come from the
            // stream in order.
            ushort[] endPoints = new ushort[contourCount];
            for (index = 0; index < contourCount; index++)
            {
                endPoints[index] = PdfNumberReader.ReadUShort(stream, buffer);
            }

            int instructionLength = PdfNumberReader.ReadUShort(stream, buffer);
            // Hinting instructions are skipped unread.
            stream.Seek(instructionLength, SeekOrigin.Current);
            // The last end point gives the point count, for example end points {3, 7} give 8
            // points.
            int pointCount = endPoints[endPoints.Length - 1] + 1;
            // Four spare slots hold the phantom points copied in later.
            PdfPoint[] points = new PdfPoint[pointCount + 4];
            byte[] flags = new byte[pointCount + 4];
            for (index = 0; index < pointCount; index++)
            {
                byte flag = (byte)PdfNumberReader.ReadByte(stream);
                flags[index] = flag;
                points[index] = new PdfPoint();
                // Flag bit 8 means the next byte is a repeat count. For flag 0x09 with count 2,
                // points index, index+1 and index+2 all get 0x09, and the outer loop resumes after
                // them.
                if ((flags[index] & 8) == 8)
                {
                    for (byte repeat = (byte)PdfNumberReader.ReadByte(stream); repeat > 0; repeat--)
                    {
                        index++;
                        // Repeats that run past the last point are consumed but not stored.
                        if (index < pointCount)
                        {
                            flags[index] = flag;
                            points[index] = new PdfPoint();
                        }
                    }
                }
            }

            int delta = 0;
            int coordinate = 0;
            // X values are deltas from the previous point. Bit 2 means one unsigned byte, made
            // negative unless bit 16 is set; with bit 2 clear, bit 16 means the delta is zero and
            // otherwise a signed short follows. Deltas 100, then byte 20 without bit 16, give X
            // 100 then 80.
            for (index = 0; index < pointCount; index++)
            {
                delta = 0;
                if ((flags[index] & 2) != 0)
                {
                    delta = PdfNumberReader.ReadByte(stream);
                    if ((flags[index] & 16) == 0)
                    {
                        delta = -delta;
                    }
                }
                else if ((flags[index] & 16) == 0)
                {
                    delta = PdfNumberReader.ReadShort(stream, buffer);
                }

                coordinate += delta;
                points[index].X = coordinate;
                // Clearing 0x02 and 0x10 leaves flags & 3 equal to the on-curve bit alone, so
                // BuildPath only ever sees types 0 and 1 from this reader.
                flags[index] = (byte)(flags[index] & ~0x12);
            }

            delta = 0;
            coordinate = 0;
            // Same scheme for Y, using bit 4 for a one-byte delta and bit 32 for its sign or for a
            // zero delta.
            for (index = 0; index < pointCount; index++)
            {
                delta = 0;
                if ((flags[index] & 4) != 0)
                {
                    delta = PdfNumberReader.ReadByte(stream);
                    if ((flags[index] & 32) == 0)
                    {
                        delta = -delta;
                    }
                }
                else if ((flags[index] & 32) == 0)
                {
                    delta = PdfNumberReader.ReadShort(stream, buffer);
                }

                coordinate += delta;

                points[index].Y = coordinate;
                flags[index] = (byte)(flags[index] & ~0x12);
            }

            // Placed after every contour's last index, so BuildPath never draws them.
            Array.Copy(phantomPoints, 0, points, pointCount, 4);
            pointCount += 4;

            // Shifts every point left by the first phantom X; an X of 50 moves a point at 120 to
            // 70.
            if (phantomPoints[0].X != 0.0)
            {
                double offset = phantomPoints[0].X;
                for (index = 0; index < pointCount; index++)
                {
                    points[index].X = points[index].X - offset;
                }
            }

            // Only composite components pass a matrix; simple glyphs stay in font units here.
            if (matrix != null)
            {
                matrix.TransformPoints(points);
            }

            // A failure in BuildPath only drops this outline; points already added by earlier
            // components remain.
            try
            {
                GraphicPath path = BuildPath(endPoints, points, flags);
                glyph.SelectAssistant.Add(path);
            }
            catch
            {
            }
        }

        private void ReadCompositeGlyph(GlyphDefinition glyph)
        {
            MemoryStream stream = font.SearchWindow;
            CompositeGlyph component = null;
            ushort flags = 0;
            List<CompositeGlyph> components = new List<CompositeGlyph>();
            // Skips the bounding box. The contour count was already consumed by BuildGlyph.
            PdfNumberReader.ReadShort(font.SearchWindow, buffer);
            PdfNumberReader.ReadShort(font.SearchWindow, buffer);
            PdfNumberReader.ReadShort(font.SearchWindow, buffer);
            PdfNumberReader.ReadShort(font.SearchWindow, buffer);
            // Reads every component record before drawing any, because the 0x20 flag on each
            // record says whether another follows.
            do
            {
                component = new CompositeGlyph();
                components.Add(component);
                flags = PdfNumberReader.ReadUShort(stream, buffer);
                component.Flags = flags;
                component.GlyphIndex = PdfNumberReader.ReadUShort(stream, buffer);
                component.XScale = 1;
                component.YScale = 1;
                // Flag 1 selects 16-bit arguments; otherwise each argument is one byte cast to a
                // signed value, so 0xFF becomes -1.
                if ((flags & 1) == 1)
                {
                    component.Argument1 = PdfNumberReader.ReadShort(stream, buffer);
                    component.Argument2 = PdfNumberReader.ReadShort(stream, buffer);
                }
                else
                {
                    component.Argument1 = (sbyte)PdfNumberReader.ReadByte(stream);
                    component.Argument2 = (sbyte)PdfNumberReader.ReadByte(stream);
                }

                // Flag 8 gives one uniform scale, flag 64 separate X and Y scales, and flag 128 a
                // full 2x2 matrix; only the first matching case reads data.
                if ((flags & 8) == 8)
                {
                    component.XScale = PdfNumberReader.ReadF2Dot14(stream, buffer);
                    component.YScale = component.XScale;
                }
                else if ((flags & 64) == 64)
                {
                    component.XScale = PdfNumberReader.ReadF2Dot14(stream, buffer);
                    component.YScale = PdfNumberReader.ReadF2Dot14(stream, buffer);
                }
                else if ((flags & 128) == 128 || flags == 4367)
                {
                    component.XScale = PdfNumberReader.ReadF2Dot14(stream, buffer);
                    component.Scale01 = PdfNumberReader.ReadF2Dot14(stream, buffer);
                    component.Scale10 = PdfNumberReader.ReadF2Dot14(stream, buffer);
                    component.YScale = PdfNumberReader.ReadF2Dot14(stream, buffer);
                }
            } while ((flags & 32) != 0);

            // Declared outside the loop, so a component whose flags set no scale or offset keeps
            // the values of the component before it.
            double scaleX = 1;
            double scale01 = 0;
            double scale10 = 0;
            double scaleY = 1;
            double offsetX = 0;
            double offsetY = 0;
            int index;
            for (index = 0; index < components.Count; index++)
            {
                component = components[index];
                // Flag 2 marks the arguments as an X and Y offset in font units.
                if ((component.Flags & 0x2) == 0x2)
                {
                    offsetX = component.Argument1;
                    offsetY = component.Argument2;
                }

                if ((component.Flags & 0x40) == 0x40 || (component.Flags & 0x08) == 0x08)
                {
                    scaleX = component.XScale;
                    scaleY = component.YScale;
                }

                // The 2x2 case sets every matrix value, overriding the two branches above.
                if ((component.Flags & 0x80) == 0x80 || component.Flags == 0x110F)
                {
                    offsetX = component.Argument1;
                    offsetY = component.Argument2;
                    scaleX = component.XScale;
                    scale01 = component.Scale01;
                    scale10 = component.Scale10;
                    scaleY = component.YScale;
                }

                // A component with flag 2, arguments 100 and -50 and no scale gives a matrix that
                // moves each point by 100 in X and -50 in Y before BuildGlyph scales to the em
                // square.
                PdfMatrix matrix = new PdfMatrix(scaleX, scale01, scale10, scaleY, offsetX, offsetY);
                // Each component appends its own path to the same glyph.
                ReadSimpleGlyph(component.GlyphIndex, glyph, matrix);
            }
        }



        private Mivoza.Pdf.Rendering.Core.GraphicPath BuildPath(ushort[] endPoints, PdfPoint[] points, byte[] flags)
        {
            // A placeholder item starts the path and is removed after every contour is added.
            GraphicPathItem startItem = new GraphicPathItem();
            startItem.ItemType = 255;
            startItem.Points = new double[0];
            GraphicPath path = new GraphicPath(startItem);
            double startX;
            double startY;
            double endX;
            double endY;
            double controlX;
            double controlY;
            int i = 0;
            int end;
            byte pointType;
            bool closeContour;
            // i is the first point of the current contour and end its last.
            for (int contour = 0; contour < endPoints.Length; contour++)
            {
                closeContour = true;
                end = endPoints[contour];
                startX = points[i].X;
                startY = points[i].Y;
                endX = points[end].X;
                endY = points[end].Y;

                controlX = startX;
                controlY = startY;

                pointType = (byte)(flags[i] & 3);
                // A contour that starts with a cubic control point is not supported, and the whole
                // outline is rejected.
                if (pointType == 2)
                {
                    return null;
                }

                // An off-curve first point needs another start. If the last point is on-curve it
                // becomes the start and end drops by one so it is not drawn twice; otherwise the
                // start is the midpoint, so (0,0) and (10,4) give (5,2).
                if (pointType == 0)
                {
                    if ((flags[end] & 3) == 1)
                    {
                        startX = endX;
                        startY = endY;

                        end--;
                    }
                    else
                    {
                        startX = (startX + endX) / 2;
                        startY = (startY + endY) / 2;

                        endX = startX;
                        endY = startY;
                    }

                    // Steps back so the loop's increment revisits the first point as a control
                    // point.
                    i--;
                }

                path.MoveTo(startX, startY);
                while (i < end)
                {
                    i++;

                    pointType = (byte)(flags[i] & 3);
                    if (pointType == 1)
                    {
                        path.LineTo(points[i].X, points[i].Y);
                    }
                    else if (pointType == 0)
                    {
                        // A run of off-curve points implies an on-curve point halfway between each
                        // pair.
                        bool segmentDone = false;
                        controlX = points[i].X;
                        controlY = points[i].Y;
                        while (i < end)
                        {
                            i++;
                            pointType = (byte)(flags[i] & 3);
                            double x = points[i].X;
                            double y = points[i].Y;
                            if (pointType == 1)
                            {
                                path.QuadraticCurveTo(controlX, controlY, x, y);
                                segmentDone = true;
                                break;
                            }
                            if (pointType != 0)
                            {
                                return null;
                            }
                            // Controls (0,0) then (10,10) draw a curve ending at the implied point
                            // (5,5), and (10,10) becomes the next control.
                            double midX = (controlX + x) / 2;
                            double midY = (controlY + y) / 2;
                            path.QuadraticCurveTo(controlX, controlY, midX, midY);

                            controlX = x;
                            controlY = y;
                        }

                        if (segmentDone)
                        {
                            continue;
                        }

                        // The contour ended inside an off-curve run, so the last curve returns to
                        // the start point and no closing line is needed.
                        path.QuadraticCurveTo(controlX, controlY, startX, startY);
                        closeContour = false;
                        break;
                    }
                    else
                    {
                        // Other point types are treated as cubic; two control points in a row are
                        // required or the outline is rejected.
                        if (i + 1 > end || (flags[i + 1] & 3) != 2)
                        {
                            return null;
                        }

                        i += 2;
                        double x1 = points[i - 2].X;
                        double y1 = points[i - 2].Y;
                        double x2 = points[i - 1].X;
                        double y2 = points[i - 1].Y;
                        // When the end point lies past the contour, the cubic wraps back to the
                        // start point.
                        if (i <= end)
                        {
                            double x3 = points[i].X;
                            double y3 = points[i].Y;
                            path.CurveTo(x1, y1, x2, y2, x3, y3);
                        }
                        else
                        {
                            path.CurveTo(x1, y1, x2, y2, startX, startY);
                            closeContour = false;
                            break;
                        }
                    }
                }

                // Contours that ended on a point still need a line back to their start.
                if (closeContour)
                {
                    path.LineTo(startX, startY);
                }

                // Resets from the table because end may have been decremented or the loop left
                // early.
                i = endPoints[contour] + 1;
            }

            path.ClosePath();
            // Drops the placeholder item added at the start.
            path.RemoveFirst();
            return path;
        }
    }
}
