/*
 * Interprets the operators of a PDF content stream for rendering. It keeps a stack of rendering
 * graphics states, builds the current path, tracks text and glyph positions, and resolves color
 * spaces, fonts, shadings and images from the current container's resources. All actual drawing,
 * clipping and clip release is handed to the delegate fields, which the owner must assign before
 * parsing starts. Decoded images, color spaces and fonts are cached per container and resource
 * name in one shared dictionary, so repeated uses of a name within the same container are resolved
 * only once. HandleEndParsing must run after the last operator so that clips opened during the
 * stream are released.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.Rendering;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.Core.Fonts;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.Pcl {
    /// <summary>
    /// Parser subclass whose HandleOperator is called once per operator with numeric operands read
    /// from index 1 of doubleOperands and name, array or string operands in objectOperands.
    /// </summary>
    internal class NodeType : PdfContentParser {
        private string valuesDisposed;
        /// <summary>
        /// Scratch buffer filled by GetWidthEntry for each shown glyph; AllocateAction reads only
        /// its third entry as the glyph's horizontal displacement.
        /// </summary>
        private double[] glyphWidths; // glyph width
        /// <summary>
        /// Path under construction; it always starts with a MoveTo item, so path.Last is never null
        /// while operators append to it.
        /// </summary>
        private GraphicPath path; // graphic path
        /// <summary>
        /// Clip depth of the state this parser started from; HandleEndParsing releases clips only
        /// down to this depth, never below it.
        /// </summary>
        private int initialClipDepth; // clip push depth
        
        // method pointers
        internal ControlTable strokePath;
        /// <summary>
        /// Each delegate below is called directly from HandleOperator without a null check, so any
        /// delegate whose operator appears in the stream must be set or a NullReferenceException is
        /// thrown.
        /// </summary>
        internal PartitionDictionary fillPath;
        internal FileResolver clipPath;
        internal DatabaseSerializer endClip;
        internal AddinSettings paintShading;
        internal ActionSet paintSoftMask;
        internal StreamInvoker paintImage;
        internal StreamInvoker paintMaskedImage;
        internal StreamInvoker paintImageMask;
        internal ProjectInfo paintFormXObject;
        internal DeploymentOptions paintPattern;
        internal ViewTable paintText;
        
        /// <summary>
        /// Keyed first by container and then by resource name; one inner dictionary holds decoded
        /// images, color spaces and fonts alike, with values cast back to the expected type on
        /// lookup.
        /// </summary>
        private Dictionary<PdfContentStreamContainer, Dictionary<PdfCosName, object>> imageCache; // resource dictionarys

#region constructors
        /// <summary>
        /// Builds a parser with a default rendering state and a starting clip depth of zero.
        /// </summary>
        internal NodeType() {
            valuesDisposed = Guid.NewGuid().ToString();
            // Drops the state pushed by the base constructor and replaces it with a rendering
            // state, because every handler casts the top of the stack to
            // PdfRenderingGraphicsState.
            PdfGraphicsState state = graphicsState.Pop();
            graphicsState.Push(new PdfRenderingGraphicsState()); // set default state
            ResetPath();
            imageCache = new Dictionary<PdfContentStreamContainer, Dictionary<PdfCosName, object>>();
            glyphWidths = new double[64];
            initialClipDepth = 0;
        }

        /// <summary>
        /// Builds a parser that continues from an existing rendering state, such as when a nested
        /// stream is drawn inside a page.
        /// </summary>
        internal NodeType(PdfRenderingGraphicsState timerList) : base(timerList) {
            valuesDisposed = Guid.NewGuid().ToString();
            PdfGraphicsState state = graphicsState.Pop();
            // The pushed state is built from timerList rather than being that instance, so changes
            // made while parsing go to the new state object on the stack.
            graphicsState.Push(new PdfRenderingGraphicsState(timerList)); // set default state
            ResetPath();
            imageCache = new Dictionary<PdfContentStreamContainer, Dictionary<PdfCosName, object>>();
            glyphWidths = new double[64];
            // Taking the caller's clip depth here means HandleEndParsing releases only clips this
            // parser opened; for example, starting at depth 2 and ending at depth 5 gives three
            // endClip calls.
            initialClipDepth = timerList.ClipDepth;
        }
#endregion

#region public properties
        /// <summary>
        /// Exposed so an owner can change the depth below which HandleEndParsing stops releasing
        /// clips.
        /// </summary>
        internal int InitialClipDepth {
            get {
                return initialClipDepth;
            }
            set {
                initialClipDepth = value;
            }
        }
#endregion

#region private methods  
        /// <summary>
        /// Replaces the path with a single MoveTo at (0,0); m and re overwrite this placeholder's
        /// points instead of adding a second move.
        /// </summary>
        private void ResetPath() {
            path = new GraphicPath(new GraphicPathItem() { ItemType = GraphicPathItemType.MoveToOperator, Points = new double[2] });
        }
#endregion

#region core
        /// <summary>
        /// Dispatches one content stream operator; graphics state operators update the top of the
        /// stack, path operators grow or consume the path, and painting operators call the
        /// delegates.
        /// </summary>
        public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands) {
            if (op == PdfContentStreamOperatorType.SaveGraphicsStateOperator) {
                PdfGraphicsState state = graphicsState.Peek();
                // q pushes a copy of the current rendering state so a later Q can discard every
                // change made after it.
                graphicsState.Push(new PdfRenderingGraphicsState(state as PdfRenderingGraphicsState));
            } else if (op == PdfContentStreamOperatorType.RestoreGraphicsStateOperator) {
                // Q on the bottom state is ignored, which keeps at least one state on the stack
                // for the handlers that peek it.
                if (graphicsState.Count > 1) {
                    PdfGraphicsState state = graphicsState.Peek();
                    int clip = state.ClipDepth;
                    graphicsState.Pop();
                    state = graphicsState.Peek();
                    // Calls endClip once per clip level the discarded state held above the
                    // restored one; a popped depth of 3 over a restored depth of 1 gives two
                    // endClip calls.
                    while (clip > state.ClipDepth) {
                        endClip();
                        clip--;
                    }
                }
            } else if (op == PdfContentStreamOperatorType.GraphicsStateOperator) {
                // gs applies the named ExtGState dictionary to the current state through
                // ProcessLine.
                PdfCosName state = objectOperands[0] as PdfCosName;
                ProcessLine(state, graphicsState.Peek());
            } else if (op == PdfContentStreamOperatorType.SetStrokeColorSpaceOperator) {
                PdfCosName colorSpace = objectOperands[0] as PdfCosName;
                EditOutline(colorSpace);
            } else if (op == PdfContentStreamOperatorType.SetFillColorSpaceOperator) {
                PdfCosName colorSpace = objectOperands[0] as PdfCosName;
                DeletePartition(colorSpace);
            } else if (op == PdfContentStreamOperatorType.SetStrokingColorOperator) {
                PdfGraphicsState state = graphicsState.Peek();
                // The component count comes from the current stroke color space, so SC on a
                // DeviceRGB space copies three operands and on DeviceGray copies one.
                double[] cvalues = new double[state.StrokeColorSpace.ColorComponentCount];
                Array.Copy(doubleOperands, 1, cvalues, 0, cvalues.Length);
                state.StrokeColor = cvalues;
            } else if (op == PdfContentStreamOperatorType.SetStrokingColorExtendedOperator) {
                PdfGraphicsState state = graphicsState.Peek();
                // SCN is ignored when no stroke color space has been set.
                if (state.StrokeColorSpace != null) {
                    if (state.StrokeColorSpace.Type == PdfColorSpaceType.PatternColorSpace) {
                        // For a pattern color space the operand is a pattern resource name; the
                        // name is stored as the color space ID and the pattern dictionary is
                        // looked up in the current container.
                        state.StrokeColorSpaceID = objectOperands[0].ToString();
                        PdfCosDictionary cosPattern = (context as PdfContentStreamContainer).GetPatternResource(objectOperands[0] as PdfCosName);
                        if (cosPattern != null) {
                            int patternType = (int)cosPattern.GetKeyValueAsNumber(PdfNames.PatternType, 0);
                            // PatternType 1 is painted through paintPattern with the stroke flag
                            // set to true; PatternType 2 becomes a shading stored as the state's
                            // stroke pattern, and other types are ignored.
                            if (patternType == 1) {
                                paintPattern(cosPattern, state as PdfRenderingGraphicsState, true);
                            } else if (patternType == 2) {
                                (state as PdfRenderingGraphicsState).StrokePattern = new GraphicPattern();
                                (state as PdfRenderingGraphicsState).StrokePattern.Shading = NavigatePath(cosPattern);
                            }
                        }
                    } else {
                        // Any other color space takes its components from the numeric operands, in
                        // the same way as SC.
                        double[] cvalues = new double[state.StrokeColorSpace.ColorComponentCount];
                        Array.Copy(doubleOperands, 1, cvalues, 0, cvalues.Length);
                        state.StrokeColor = cvalues;
                    }
                }
            } else if (op == PdfContentStreamOperatorType.SetNonStrokingColorOperator) {
                PdfGraphicsState state = graphicsState.Peek();
                // Same as the stroking case but for the fill color and fill color space.
                double[] cvalues = new double[state.FillColorSpace.ColorComponentCount];
                Array.Copy(doubleOperands, 1, cvalues, 0, cvalues.Length);
                state.FillColor = cvalues;
            } else if (op == PdfContentStreamOperatorType.SetNonStrokingColorExtendedOperator) {
                PdfGraphicsState state = graphicsState.Peek();
                // scn is ignored when no fill color space has been set.
                if (state.FillColorSpace != null) {
                    if (state.FillColorSpace.Type == PdfColorSpaceType.PatternColorSpace) {
                        state.FillColorSpaceID = objectOperands[0].ToString();
                        PdfCosDictionary cosPattern = (context as PdfContentStreamContainer).GetPatternResource(objectOperands[0] as PdfCosName);
                        if (cosPattern != null) {
                            int patternType = (int)cosPattern.GetKeyValueAsNumber(PdfNames.PatternType, 0);
                            if (patternType == 1) {
                                // The fill side passes false to paintPattern; otherwise it matches
                                // the stroking pattern handling.
                                paintPattern(cosPattern, state as PdfRenderingGraphicsState, false);
                            } else if (patternType == 2) {
                                (state as PdfRenderingGraphicsState).FillPattern = new GraphicPattern();
                                (state as PdfRenderingGraphicsState).FillPattern.Shading = NavigatePath(cosPattern);              
                            }
                        }
                    } else {
                        double[] cvalues = new double[state.FillColorSpace.ColorComponentCount];
                        Array.Copy(doubleOperands, 1, cvalues, 0, cvalues.Length);
                        state.FillColor = cvalues;
                    }
                }
            } else if (op == PdfContentStreamOperatorType.SetStrokingColorRgbOperator) {
                // RG switches the stroke color space to DeviceRGB first, so the component count
                // read just after is that of the new space.
                EditOutline(PdfNames.DeviceRGB);
                PdfGraphicsState state = graphicsState.Peek();
                double[] cvalues = new double[state.StrokeColorSpace.ColorComponentCount];
                Array.Copy(doubleOperands, 1, cvalues, 0, cvalues.Length);
                state.StrokeColor = cvalues;
            } else if (op == PdfContentStreamOperatorType.SetNonStrokingColorRgbOperator) {
                // rg switches the fill color space to DeviceRGB before copying its components.
                DeletePartition(PdfNames.DeviceRGB) ;
                PdfGraphicsState state = graphicsState.Peek();
                double[] cvalues = new double[state.FillColorSpace.ColorComponentCount];
                Array.Copy(doubleOperands, 1, cvalues, 0, cvalues.Length);
                state.FillColor = cvalues;
            } else if (op == PdfContentStreamOperatorType.SetStrokingColorCmykOperator) {
                // K switches the stroke color space to DeviceCMYK before copying its components.
                EditOutline(PdfNames.DeviceCMYK);
                PdfGraphicsState state = graphicsState.Peek();
                double[] cvalues = new double[state.StrokeColorSpace.ColorComponentCount];
                Array.Copy(doubleOperands, 1, cvalues, 0, cvalues.Length);
                state.StrokeColor = cvalues;
            } else if (op == PdfContentStreamOperatorType.SetNonStrokingColorCmykOperator) {
                // k switches the fill color space to DeviceCMYK before copying its components.
                DeletePartition(PdfNames.DeviceCMYK);
                PdfGraphicsState state = graphicsState.Peek();
                double[] cvalues = new double[state.FillColorSpace.ColorComponentCount];
                Array.Copy(doubleOperands, 1, cvalues, 0, cvalues.Length);
                state.FillColor = cvalues;
            } else if (op == PdfContentStreamOperatorType.SetstrokingColorDeviceGrayOperator) {
                // G switches the stroke color space to DeviceGray before copying its single
                // component.
                EditOutline(PdfNames.DeviceGray);
                PdfGraphicsState state = graphicsState.Peek();
                double[] cvalues = new double[state.StrokeColorSpace.ColorComponentCount];
                Array.Copy(doubleOperands, 1, cvalues, 0, cvalues.Length);
                state.StrokeColor = cvalues;
            } else if (op == PdfContentStreamOperatorType.SetNonStrokingColorDeviceGrayOperator) {
                // g switches the fill color space to DeviceGray before copying its single
                // component.
                DeletePartition(PdfNames.DeviceGray);
                PdfGraphicsState state = graphicsState.Peek();
                double[] cvalues = new double[state.FillColorSpace.ColorComponentCount];
                Array.Copy(doubleOperands, 1, cvalues, 0, cvalues.Length);
                state.FillColor = cvalues;
            } else if (op == PdfContentStreamOperatorType.AppendMatrixOperator) {
                // cm builds a matrix from the six operands and multiplies it into the current
                // transformation matrix of the top state.
                PdfMatrix matrix = new PdfMatrix(doubleOperands[1], doubleOperands[2], doubleOperands[3], doubleOperands[4], doubleOperands[5], doubleOperands[6]);
                PdfGraphicsState state = graphicsState.Peek();
                state.CTM.Multiply(matrix, false);
            } else if (op == PdfContentStreamOperatorType.MoveToOperator) {
                // A move right after another move replaces its point, so m 10 10 followed by m 20
                // 20 leaves one move to (20,20).
                if (path.Last.ItemType == GraphicPathItemType.MoveToOperator) {
                    path.Last.Points = new double[2] { doubleOperands[1], doubleOperands[2] };
                } else {
                    GraphicPathItem item = new GraphicPathItem() { ItemType = GraphicPathItemType.MoveToOperator, Points = new double[2] { doubleOperands[1], doubleOperands[2] } };
                    path.AddItem(item);
                }
            } else if (op == PdfContentStreamOperatorType.LineToOperator) {
                GraphicPathItem item = new GraphicPathItem() { ItemType = GraphicPathItemType.LineToOperator, Points = new double[2] { doubleOperands[1], doubleOperands[2] } };
                path.AddItem(item);
            } else if (op == PdfContentStreamOperatorType.RectangleOperator) {
                // re x y w h becomes a move plus three lines and a close; re 0 0 100 50 gives
                // corners (0,0), (100,0), (100,50), (0,50).
                double doX = doubleOperands[1];
                double doY = doubleOperands[2];
                double dWidth = doubleOperands[3];
                double dHeight = doubleOperands[4];
                GraphicPathItem item = null;
                // As with m, the rectangle's start point overwrites a trailing move instead of
                // leaving an empty subpath.
                if (path.Last.ItemType == GraphicPathItemType.MoveToOperator) {
                    path.Last.Points = new double[2] { doX, doY };
                } else {
                    item = new GraphicPathItem() { ItemType = GraphicPathItemType.MoveToOperator, Points = new double[2] { doX, doY } };
                    path.AddItem(item);
                }

                item = new GraphicPathItem() { ItemType = GraphicPathItemType.LineToOperator, Points = new double[2] { doX + dWidth, doY } };
                path.AddItem(item);
                item = new GraphicPathItem() { ItemType = GraphicPathItemType.LineToOperator, Points = new double[2] { doX + dWidth, doY + dHeight } };
                path.AddItem(item);
                item = new GraphicPathItem() { ItemType = GraphicPathItemType.LineToOperator, Points = new double[2] { doX, doY + dHeight } };
                path.AddItem(item);
                item = new GraphicPathItem() { ItemType = GraphicPathItemType.ClosePathOperator, Points = new double[0] };
                path.AddItem(item);
            } else if (op == PdfContentStreamOperatorType.CurveTo1Operator) {
                // A six-operand curve stores both control points and the end point in operand
                // order.
                GraphicPathItem item = new GraphicPathItem() { ItemType = GraphicPathItemType.CurveTo1Operator, Points = new double[6] { 
                    doubleOperands[1], doubleOperands[2], doubleOperands[3], 
                    doubleOperands[4], doubleOperands[5], doubleOperands[6] } 
                };
                path.AddItem(item);
            } else if (op == PdfContentStreamOperatorType.CurveTo2Operator) {
                // The four-operand curve forms store their operands in order and leave the omitted
                // control point to whoever reads the item type.
                GraphicPathItem item = new GraphicPathItem() { ItemType = GraphicPathItemType.CurveTo2Operator, Points = new double[4] { 
                    doubleOperands[1], doubleOperands[2], doubleOperands[3], doubleOperands[4]} 
                };
                path.AddItem(item);
            } else if (op == PdfContentStreamOperatorType.CurveTo3Operator) {
                GraphicPathItem item = new GraphicPathItem() { ItemType = GraphicPathItemType.CurveTo3Operator, Points = new double[4] { 
                    doubleOperands[1], doubleOperands[2], doubleOperands[3], doubleOperands[4]} 
                };
                path.AddItem(item);
            } else if (op == PdfContentStreamOperatorType.ClosePathOperator) {
                GraphicPathItem item = new GraphicPathItem() { ItemType = GraphicPathItemType.ClosePathOperator, Points = new double[0] };
                path.AddItem(item);
            } else if (op == PdfContentStreamOperatorType.EndPathNoFillOperator) {
                // n discards the path without painting; any clip set by W or W* has already been
                // passed to clipPath.
                ResetPath();
            } else if (op == PdfContentStreamOperatorType.SetLineWidthOperator) {
                PdfGraphicsState state = graphicsState.Peek();
                // w sets the line width used by later strokes.
                state.LineWidth = doubleOperands[1];
            } else if (op == PdfContentStreamOperatorType.SetLineJoinOperator) {
                PdfGraphicsState state = graphicsState.Peek();
                // Line join and cap values are cast from the numeric operand to their enums
                // without a range check.
                state.LineJoin = (PdfLineJoin)(int)doubleOperands[1];
            } else if (op == PdfContentStreamOperatorType.SetLineCapOperator) {
                PdfGraphicsState state = graphicsState.Peek();
                state.LineCap = (PdfLineCap)(int)doubleOperands[1];
            } else if (op == PdfContentStreamOperatorType.SetDashOperator) {
                PdfGraphicsState state = graphicsState.Peek();
                // d takes the phase from the numeric operand and the dash lengths from the array
                // operand.
                state.DashPhase = doubleOperands[1];
                state.DashPattern = Control.SelectAssistant(objectOperands[0] as PdfCosArray);
            } else if (op == PdfContentStreamOperatorType.CloseAndStrokePathOperator) {
                // Every painting branch resets the path after drawing so the next path starts from
                // a fresh MoveTo placeholder.
                strokePath(path, graphicsState.Peek() as PdfRenderingGraphicsState);
                ResetPath();
            } else if (op == PdfContentStreamOperatorType.CloseFillStrokePathEvenOddOperator) {
                GraphicPathItem item = new GraphicPathItem() { ItemType = GraphicPathItemType.ClosePathOperator, Points = new double[0] };
                path.AddItem(item);
                strokePath(path, graphicsState.Peek() as PdfRenderingGraphicsState);
                ResetPath();
            } else if (op == PdfContentStreamOperatorType.FillPathOperator || op == PdfContentStreamOperatorType.FillPath2Operator) {
                // f and F both fill with the nonzero winding rule; the false argument is passed
                // the same way on every fill call here.
                fillPath(path, graphicsState.Peek() as PdfRenderingGraphicsState, PdfFillMode.NonZeroWinding, false);
                ResetPath();
            } else if (op == PdfContentStreamOperatorType.EvenOddFillPathOperator) {
                // f* fills with the even-odd rule.
                fillPath(path, graphicsState.Peek() as PdfRenderingGraphicsState, PdfFillMode.EvenOdd, false);
                ResetPath();
            } else if (op == PdfContentStreamOperatorType.FillCloseStrokePathOperator) {
                // b appends a close item, then fills with nonzero winding and strokes the same
                // path, fill first so the stroke is drawn over it.
                GraphicPathItem item = new GraphicPathItem() { ItemType = GraphicPathItemType.ClosePathOperator, Points = new double[0] };
                path.AddItem(item);
                fillPath(path, graphicsState.Peek() as PdfRenderingGraphicsState, PdfFillMode.NonZeroWinding, false);
                strokePath(path, graphicsState.Peek() as PdfRenderingGraphicsState);
                ResetPath();
            } else if (op == PdfContentStreamOperatorType.EvenOddFillCloseStrokePathOperator) {
                // b* closes the path, fills it with the even-odd rule and then strokes it.
                GraphicPathItem item = new GraphicPathItem() { ItemType = GraphicPathItemType.ClosePathOperator, Points = new double[0] };
                path.AddItem(item);
                fillPath(path, graphicsState.Peek() as PdfRenderingGraphicsState, PdfFillMode.EvenOdd, false);
                strokePath(path, graphicsState.Peek() as PdfRenderingGraphicsState);
                ResetPath();
            } else if (op == PdfContentStreamOperatorType.FillStrokePathOperator) {
                // B fills with nonzero winding, then strokes without closing the path.
                fillPath(path, graphicsState.Peek() as PdfRenderingGraphicsState, PdfFillMode.NonZeroWinding, false);
                strokePath(path, graphicsState.Peek() as PdfRenderingGraphicsState);
                ResetPath();
            } else if (op == PdfContentStreamOperatorType.EvenOddFillStrokePathOperator) {
                // B* fills with even-odd, then strokes without closing the path.
                fillPath(path, graphicsState.Peek() as PdfRenderingGraphicsState, PdfFillMode.EvenOdd, false);
                strokePath(path, graphicsState.Peek() as PdfRenderingGraphicsState);
                ResetPath();
            } else if (op == PdfContentStreamOperatorType.ClipOperator) {
                // W passes the path to clipPath but keeps it, so the painting operator that
                // follows, often n, still receives and then resets it.
                clipPath(path, graphicsState.Peek() as PdfRenderingGraphicsState, PdfFillMode.NonZeroWinding);
            } else if (op == PdfContentStreamOperatorType.EvenOddClipOperator) {
                // W* clips with the even-odd rule and likewise keeps the path.
                clipPath(path, graphicsState.Peek() as PdfRenderingGraphicsState, PdfFillMode.EvenOdd);
            } else if (op == PdfContentStreamOperatorType.InvokeShadingOperator) {
                // sh looks up the named shading resource and paints it with the current state.
                PdfCosName shadingResource = objectOperands[0] as PdfCosName;
                GraphicShading shading = NavigatePath(shadingResource);
                paintShading(shading, graphicsState.Peek() as PdfRenderingGraphicsState);
            } else if (op == PdfContentStreamOperatorType.InvokeXObjectOperator) {
                PdfCosName name = objectOperands[0] as PdfCosName;
                // Do paints an image or form XObject; a missing resource or a missing or other
                // Subtype is ignored.
                PdfCosStream xstream = (context as PdfContentStreamContainer).GetXObjectResource(name);
                if (xstream != null) {
                    PdfCosName xtype = ((PdfCosDictionary)xstream)[PdfNames.Subtype] as PdfCosName;
                    if (xtype != null) {
                        if (xtype.Value == "Image") {
                            PdfVisualImage image = null;
                            PdfContentStreamContainer el = context as PdfContentStreamContainer;
                            // Images are cached per container and name; a null decode result is
                            // stored too, so a name that failed to decode is not decoded again.
                            if (!imageCache.ContainsKey(el)) {
                                imageCache[el] = new Dictionary<PdfCosName, object>();
                            }
                            Dictionary<PdfCosName, object> resources = imageCache[el];              
                            if (resources.ContainsKey(name)) {
                                image = (PdfVisualImage)resources[name];
                            } else {
                                image = PdfImageDecoder.Decode(xstream, true, true);
                                resources[name] = image;
                            }
                            if (image != null) {
                                // An image with no stream is skipped, a mask image goes to
                                // paintImageMask, an unmasked one to paintImage, and a masked one
                                // to paintMaskedImage only when its mask also has a stream.
                                if (image.ImageStream != null) {
                                    if (image.IsImageMask) {
                                        paintImageMask(new GraphicImage(new ImageRenderingSurface(image, true)), graphicsState.Peek() as PdfRenderingGraphicsState);
                                    } else {
                                        if (image.Mask == null) {
                                            paintImage(new GraphicImage(new ImageRenderingSurface(image, false)), graphicsState.Peek() as PdfRenderingGraphicsState);
                                        } else {
                                            if (image.Mask.ImageStream != null) {
                                                paintMaskedImage(new GraphicImage(new ImageRenderingSurface(image, false)), graphicsState.Peek() as PdfRenderingGraphicsState); ;
                                            }
                                        }
                                    }
                                }
                            }
                        } else if (xtype.Value == "Form") {
                            // nested invocation of form xobject
                            ((PdfCosDictionary)xstream)[PdfNames.Parent] = (context as PdfContentStreamContainer).ContentStreamContainer;
                            // Parent is set on the form's dictionary to the current container only
                            // for the duration of paintFormXObject and is cleared right after.
                            paintFormXObject(xstream, graphicsState.Peek() as PdfRenderingGraphicsState);
                            ((PdfCosDictionary)xstream)[PdfNames.Parent] = null;
                        }
                    }
                }
            } else if (op == PdfContentStreamOperatorType.BeginImageOperator) {
                // BI reads the inline image through the base parser; it is dispatched like an
                // XObject image, except that a masked image is painted without checking the mask's
                // stream.
                PdfVisualImage image = base.HandleInlineImage(context as PdfContentStreamContainer, null, true);
                if (image != null) {
                    if (image.IsImageMask) {
                        paintImageMask(new GraphicImage(new ImageRenderingSurface(image, true)), graphicsState.Peek() as PdfRenderingGraphicsState);       
                    } else {
                        if (image.Mask == null) {
                            paintImage(new GraphicImage(new ImageRenderingSurface(image, false)), graphicsState.Peek() as PdfRenderingGraphicsState);
                        } else {
                            paintMaskedImage(new GraphicImage(new ImageRenderingSurface(image, false)), graphicsState.Peek() as PdfRenderingGraphicsState);
                        }
                    }
                }
            } else if (op == PdfContentStreamOperatorType.BeginTextOperator) {
                // BT resets the text matrix, the line matrix and the glyph position matrix to
                // default matrices.
                PdfRenderingGraphicsState state = graphicsState.Peek() as PdfRenderingGraphicsState;
                state.Tm = new PdfMatrix();
                // Tm and Tlm are the same instance after BT; Td, TD and T* translate Tlm in place
                // and then copy it into Tm.
                state.Tlm = state.Tm;
                state.FreePackage = new PdfMatrix();
            } else if (op == PdfContentStreamOperatorType.SetTextMatrixOperator) {
                // Tm sets both text matrices to the operand matrix, while the glyph position
                // matrix gets its own copy so glyph advances do not move the line start.
                PdfMatrix matrix = new PdfMatrix(doubleOperands[1], doubleOperands[2], doubleOperands[3], doubleOperands[4], doubleOperands[5], doubleOperands[6]);
                PdfRenderingGraphicsState state = graphicsState.Peek() as PdfRenderingGraphicsState;
                state.Tm = matrix;
                state.Tlm = matrix;
                state.FreePackage = new PdfMatrix(matrix);
            } else if (op == PdfContentStreamOperatorType.SetTextRenderingModeOperator) {
                PdfGraphicsState state = graphicsState.Peek();
                // The text rendering mode is cast from the operand without a range check.
                state.TextRenderingMode = (PdfTextRenderingMode)(int)doubleOperands[1];
            } else if (op == PdfContentStreamOperatorType.SetTextHorizontalScalingOperator) {
                PdfGraphicsState state = graphicsState.Peek();
                // Tz is given as a percentage, so Tz 50 stores 0.5, which later scales glyph size,
                // advances and TJ offsets.
                state.HorizontalScaling = doubleOperands[1] / 100.0d;
            } else if (op == PdfContentStreamOperatorType.SetTextRiseOperator) {
                PdfGraphicsState state = graphicsState.Peek();
                // Ts stores the rise added as the vertical translation of each glyph's matrix.
                state.TextRise = doubleOperands[1];
            } else if (op == PdfContentStreamOperatorType.SetCharacterSpacingOperator) {
                PdfGraphicsState state = graphicsState.Peek();
                // Tc stores the extra advance added after every glyph.
                state.CharacterSpacing = doubleOperands[1];
            } else if (op == PdfContentStreamOperatorType.SetWordSpacingOperator) {
                PdfGraphicsState state = graphicsState.Peek();
                // Tw stores the extra advance added after each single-byte code 32.
                state.WordSpacing = doubleOperands[1];
            } else if (op == PdfContentStreamOperatorType.SetLeadingOperator) {
                PdfGraphicsState state = graphicsState.Peek();
                // TL stores the leading used by T*, ' and the line moves below.
                state.TextLeading = doubleOperands[1];
            } else if (op == PdfContentStreamOperatorType.MoveTextPositionOperator) {
                PdfRenderingGraphicsState state = graphicsState.Peek() as PdfRenderingGraphicsState;
                // Td moves the line start by the operands and restarts both Tm and the glyph
                // position from it.
                state.Tlm.Translate(doubleOperands[1], doubleOperands[2]);
                state.Tm = new PdfMatrix(state.Tlm);
                state.FreePackage = new PdfMatrix(state.Tlm);;
            } else if (op == PdfContentStreamOperatorType.MoveTextPositionAndLeadingOperator) {
                PdfRenderingGraphicsState state = graphicsState.Peek() as PdfRenderingGraphicsState;
                // TD sets the leading to the negated vertical offset before moving, so TD 0 -14
                // leaves a leading of 14 for later T* operators.
                state.TextLeading = -doubleOperands[2];
                state.Tlm.Translate(doubleOperands[1], doubleOperands[2]);
                state.Tm = new PdfMatrix(state.Tlm);
                state.FreePackage = new PdfMatrix(state.Tlm);
            } else if (op == PdfContentStreamOperatorType.MoveToNextLineOperator) {
                PdfRenderingGraphicsState state = graphicsState.Peek() as PdfRenderingGraphicsState;
                // T* moves down by the leading; with a leading of 14 the line start shifts by
                // (0,-14).
                state.Tlm.Translate(0, -state.TextLeading);
                state.Tm = new PdfMatrix(state.Tlm);
                state.FreePackage = new PdfMatrix(state.Tlm);
            } else if (op == PdfContentStreamOperatorType.SetTextFontOperator) {
                // Tf resolves the font through GetFont, which also records the font dictionary on
                // the state, and stores the size operand.
                PdfCosName fontResource = (objectOperands[0] as PdfCosName);
                double fsize = doubleOperands[1];
                PdfRenderingGraphicsState state = graphicsState.Peek() as PdfRenderingGraphicsState;
                state.ExitMemory = GetFont(state, fontResource);
                state.FontSize = fsize;
            } else if (op == PdfContentStreamOperatorType.ShowTextOperator || op == PdfContentStreamOperatorType.ShowTextOperator2) {
                // Tj and TJ both pass their single operand to ShowPackage, which accepts either a
                // string or an array.
                ShowPackage(objectOperands[0]);
            } else if (op == PdfContentStreamOperatorType.MoveToNextLineAndShowTextOperator) {
                // ' moves to the next line exactly like T* and then shows its string.
                PdfRenderingGraphicsState state = graphicsState.Peek() as PdfRenderingGraphicsState;
                state.Tlm.Translate(0, -state.TextLeading);
                state.Tm = new PdfMatrix(state.Tlm);
                state.FreePackage = new PdfMatrix(state.Tlm);
                ShowPackage(objectOperands[0]);
            } else if (!Enum.IsDefined(typeof(PdfContentStreamOperatorType), op)) {
                throw (new PdfInvalidPageContentException("PDFParsingInvalidPageContentError"));
            }
        }
        
        /// <summary>
        /// Releases every clip still open at the end of the stream, counting down from the top
        /// state's depth to the starting depth.
        /// </summary>
        public override void HandleEndParsing() {
            PdfGraphicsState state = graphicsState.Peek();
            for (int i = state.ClipDepth; i > initialClipDepth; i--) {
                endClip();
            }
        }

        /// <summary>
        /// Applies an ExtGState resource to the given state: fill and stroke alpha, soft mask and
        /// blend mode; a missing resource changes nothing.
        /// </summary>
        private void ProcessLine(PdfCosName timerList, PdfGraphicsState lineID) {
            PdfCosDictionary resource = (context as PdfContentStreamContainer).GetGraphicsStateResource(timerList);
            if (resource != null) {
                // The current alphas are passed as defaults, so a dictionary lacking ca or CA
                // keeps the existing values.
                lineID.FillAlpha = resource.GetKeyValueAsNumber(PdfNames.ca, lineID.FillAlpha);
                lineID.StrokeAlpha = resource.GetKeyValueAsNumber(PdfNames.CA, lineID.StrokeAlpha);
                PdfCosDictionary softMask = resource[PdfNames.SMask] as PdfCosDictionary;
                if (softMask != null) {
                    (lineID as PdfRenderingGraphicsState).UpdateImage = GraphicSoftMask.SearchControl(softMask);
                    paintSoftMask(lineID as PdfRenderingGraphicsState);
                } else {
                    PdfCosName soft = resource[PdfNames.SMask] as PdfCosName;
                    if (soft != null) {
                        // Only the name None clears the soft mask; any other name leaves it
                        // unchanged.
                        if (soft.Value == "None") {
                            (lineID as PdfRenderingGraphicsState).UpdateImage = null;
                        }
                    }
                }

                try {
                    // The blend name defaults to /Normal and is matched case-insensitively after
                    // its first character is removed; any parse failure is swallowed and leaves
                    // BlendMode as it was.
                    string blendMode = resource.GetKeyValueAsString(PdfNames.BM, "/Normal");
                    lineID.BlendMode = (PdfBlendMode)Enum.Parse(typeof(PdfBlendMode), blendMode.Substring(1), true);
                } catch{
                }
            }
        }

        /// <summary>
        /// Resolves a color space name into the stroke color space of the top state, caching the
        /// result per container and name.
        /// </summary>
        private void EditOutline(PdfCosName timerList) {
            PdfGraphicsState graphicsState = this.graphicsState.Peek();
            PdfContentStreamContainer el = context as PdfContentStreamContainer;
            if (!imageCache.ContainsKey(el)) {
                imageCache[el] = new Dictionary<PdfCosName, object>();
            }
            Dictionary<PdfCosName, object> resources = imageCache[el];      
            if (resources.ContainsKey(timerList)) {
                graphicsState.StrokeColorSpace = (PdfColorSpace)resources[timerList];
            } else {
                // Pattern and the three device names are built directly; any other name is looked
                // up as a color space resource of the current container.
                if (timerList.Value == "Pattern") {
                    graphicsState.StrokeColorSpace = new PdfPatternColorSpace(null);
                } else if (timerList.Value == "DeviceRGB") {
                    graphicsState.StrokeColorSpace = new PdfRgbColorSpace();
                } else if (timerList.Value == "DeviceCMYK") {
                    graphicsState.StrokeColorSpace = new PdfCmykColorSpace();
                } else if (timerList.Value == "DeviceGray") {
                    graphicsState.StrokeColorSpace = new PdfGrayColorSpace();
                } else {
                    PdfCosObject cs = (context as PdfContentStreamContainer).GetColorSpaceResource(timerList);
                    graphicsState.StrokeColorSpace = PdfColorSpace.CreateFromCosColorSpace(cs);
                    PdfIndexedColorSpace indexed = graphicsState.StrokeColorSpace as PdfIndexedColorSpace;
                    if (indexed != null) {
                        // Indexed spaces are initialised once here before caching, so cached
                        // instances are reused already initialised.
                        indexed.Init();
                    }
                }
                // The cache is shared with fill resolution, so a name resolved for stroking
                // returns the same object when later used for filling.
                resources[timerList] = graphicsState.StrokeColorSpace;
            }
        }

        /// <summary>
        /// Fill counterpart of EditOutline, writing the fill color space with the same lookup,
        /// construction and caching rules.
        /// </summary>
        private void DeletePartition(PdfCosName timerList) {
            PdfGraphicsState graphicsState = this.graphicsState.Peek();
            PdfContentStreamContainer el = context as PdfContentStreamContainer;
            if (!imageCache.ContainsKey(el)) {
                imageCache[el] = new Dictionary<PdfCosName, object>();
            }
            Dictionary<PdfCosName, object> resources = imageCache[el];
            if (resources.ContainsKey(timerList)) {
                graphicsState.FillColorSpace = (PdfColorSpace)resources[timerList];
            } else {
                if (timerList.Value == "Pattern") {
                    graphicsState.FillColorSpace = new PdfPatternColorSpace(null);
                } else if (timerList.Value == "DeviceRGB") {
                    graphicsState.FillColorSpace = new PdfRgbColorSpace();
                } else if (timerList.Value == "DeviceCMYK") {
                    graphicsState.FillColorSpace = new PdfCmykColorSpace();
                } else if (timerList.Value == "DeviceGray") {
                    graphicsState.FillColorSpace = new PdfGrayColorSpace();
                } else {
                    PdfCosObject cs = (context as PdfContentStreamContainer).GetColorSpaceResource(timerList);
                    graphicsState.FillColorSpace = PdfColorSpace.CreateFromCosColorSpace(cs);
                    PdfIndexedColorSpace indexed = graphicsState.FillColorSpace as PdfIndexedColorSpace;
                    if (indexed != null) {
                        indexed.Init();
                    } 
                }
                resources[timerList] = graphicsState.FillColorSpace;
            }
        }

        /// <summary>
        /// Resolves a shading resource name in the current container and converts it through the
        /// dictionary overload.
        /// </summary>
        private GraphicShading NavigatePath(PdfCosName timerList) {
            PdfCosDictionary dic = (context as PdfContentStreamContainer).GetShadingResource(timerList);
            return NavigatePath(dic);
        }

        /// <summary>
        /// Accepts either a shading dictionary or a shading pattern dictionary and returns null
        /// when nothing can be built.
        /// </summary>
        private GraphicShading NavigatePath(PdfCosDictionary timerList) {
            GraphicShading shading = null;
            PdfMatrix patternMatrix = new PdfMatrix();
            if (timerList != null) {
                // A dictionary with PatternType is treated as a pattern: its Matrix, if present,
                // becomes the shading matrix, and its Shading entry replaces it as the dictionary
                // to convert.
                if (timerList[PdfNames.PatternType] != null) {
                    PdfCosArray matArray = timerList[PdfNames.Matrix] as PdfCosArray;
                    if (matArray != null) {
                        double[] cvalues = Control.SelectAssistant(matArray);
                        patternMatrix = new PdfMatrix(cvalues[0], cvalues[1], cvalues[2], cvalues[3], cvalues[4], cvalues[5]);
                    }
                    timerList = timerList[PdfNames.Shading] as PdfCosDictionary;
                }

                if (timerList != null) {
                    shading = GraphicShading.AttachView(timerList);
                }
            }

            if (shading != null) {
                // Plain shadings receive the default-constructed matrix, since only pattern
                // dictionaries supply one.
                shading.Matrix = patternMatrix;
            }
            return shading;
        }

        /// <summary>
        /// Returns the font for a resource name and records the font dictionary on timerList,
        /// caching loaded fonts per container and name.
        /// </summary>
        private CommandType GetFont(PdfGraphicsState timerList, PdfCosName lineID) {
            CommandType font = null;
            PdfContentStreamContainer el = context as PdfContentStreamContainer;
            if (!imageCache.ContainsKey(el)) {
                imageCache[el] = new Dictionary<PdfCosName, object>();
            }
            Dictionary<PdfCosName, object> resources = imageCache[el];
            PdfCosDictionary fontDictionary = (context as PdfContentStreamContainer).GetFontResource(lineID);

            // A name with no font resource falls back to a Helvetica Type1 dictionary with
            // WinAnsiEncoding, so text can still be laid out.
            if (fontDictionary == null) {
                fontDictionary = new PdfCosDictionaryContainer();
                fontDictionary[PdfNames.Type] = PdfNames.Font;
                fontDictionary[PdfNames.Subtype] = PdfNames.Type1;
                fontDictionary[PdfNames.Encoding] = PdfNames.WinAnsiEncoding;
                fontDictionary[PdfNames.BaseFont] = new PdfCosName("Helvetica");
            }
            // The font dictionary is recorded on every call, including cache hits, because the
            // state may have had another font before.
            timerList.FontDictionary = fontDictionary;

            if (resources.ContainsKey(lineID)) {
                font = (CommandType)resources[lineID];
            } else {
                PdfCosName subtype = fontDictionary[PdfNames.Subtype] as PdfCosName;
                PdfCosObject descendant = fontDictionary[PdfNames.DescendantFonts];
                PdfCosObject charProc = fontDictionary[PdfNames.CharProcs];
                // The Subtype picks the loader; without one, CharProcs selects the Type3 loader,
                // DescendantFonts the composite loader, and anything else the simple loader.
                if (subtype != null) {
                    if (subtype.Value == "Type0") {
                        font = PageProvider.SelectAssistant(fontDictionary);
                    } else if (subtype.Value == "Type1" || subtype.Value == "TrueType") {
                        font = PageProvider.LoadSimpleFont(fontDictionary);
                    } else if (subtype.Value == "Type1C") {
                        font = PageProvider.LoadSimpleFont(fontDictionary);
                    } else if (subtype.Value == "CIDFontType0C") {
                        font = PageProvider.LoadSimpleFont(fontDictionary);
                    } else if (subtype.Value == "CIDFontType2") {
                        font = PageProvider.LoadType3Font(fontDictionary);
                    } else if (subtype.Value == "Type3") {
                        font = PageProvider.LoadType3Font(fontDictionary);
                    }
                } else if (charProc != null) {
                    font = PageProvider.LoadType3Font(fontDictionary);
                } else if (descendant != null) {
                    font = PageProvider.SelectAssistant(fontDictionary);
                } else {
                    font = PageProvider.LoadSimpleFont(fontDictionary);
                }
                // Only non-null fonts are cached, so a name whose load failed is tried again on
                // its next Tf.
                if (font != null) {
                    resources[lineID] = font;
                }
            }
            return font;
        }

        /// <summary>
        /// Lays out one Tj or TJ operand into a fresh glyph list on the state and then hands the
        /// state to paintText once.
        /// </summary>
        private void ShowPackage(PdfCosObject timerList) {
            PdfRenderingGraphicsState graphicsState = this.graphicsState.Peek() as PdfRenderingGraphicsState;
            // With no current font nothing is laid out or painted, and the glyph position does not
            // advance.
            if (graphicsState.ExitMemory == null) {
                return;
            }
            graphicsState.RegisterCommand = new List<GlyphDisplayContext>();
            if (timerList.Type == PdfCosObjectType.CosArray) {
                PdfCosArray array = timerList as PdfCosArray;
                for (int i = 0; i < array.Length; i++) {
                    if (array[i].Type == PdfCosObjectType.CosString) {
                        ViewActivity(graphicsState, (PdfCosString)array[i]);
                    } else if (array[i].Type == PdfCosObjectType.CosNumber) {
                        // A TJ number moves the glyph position by minus the number times the font
                        // size over 1000; -250 at size 12 moves forward by 3 before horizontal
                        // scaling.
                        CloneAssembly(graphicsState, -((PdfCosNumber)array[i]).Value * graphicsState.FontSize * 0.001d);
                    }
                }
            } else if (timerList.Type == PdfCosObjectType.CosString) {
                PdfCosString cosString = timerList as PdfCosString;
                ViewActivity(graphicsState, cosString);
            }
            paintText(graphicsState);
        }

        /// <summary>
        /// Walks the string bytes by character codes read through the font's CMap; each code maps
        /// to a glyph index, and codes with a negative index produce no glyph.
        /// </summary>
        private void ViewActivity(PdfRenderingGraphicsState timerList, PdfCosString lineID) {
            byte[] bytes = lineID.BinaryValue;
            int i = 0;
            int gcode = 0;
            int read = 0;
            int glyphIndex = -1;
            while (i < bytes.Length) {
                gcode = timerList.ExitMemory.CMap.ReadCode(bytes, i, out read);
                glyphIndex = timerList.ExitMemory.CMap.MapCode(gcode);
                if (glyphIndex >= 0) {
                    AllocateAction(timerList, glyphIndex);
                }

                // Word spacing applies only to code 32 read as a single byte, so a two-byte code
                // with value 32 gets no extra space.
                if (gcode == 32) {
                    if (read == 1) {
                        CloneAssembly(timerList, timerList.WordSpacing);
                    }
                }

                // read gives the number of bytes the code used, which moves the loop on by one or
                // more bytes per code.
                i += read;
            }
        }

        /// <summary>
        /// Advances the glyph position by a text-space amount: along x scaled by horizontal scaling
        /// for horizontal fonts, along y unscaled otherwise.
        /// </summary>
        private void CloneAssembly(PdfRenderingGraphicsState timerList, double lineID) {
            if (timerList.ExitMemory.IsHorizontal) {
                timerList.FreePackage.Translate(lineID * timerList.HorizontalScaling, 0);
            } else {
                timerList.FreePackage.Translate(0, lineID);
            }
        }

        /// <summary>
        /// Places one glyph at the current position, records it in the glyph list and advances the
        /// position by the glyph's width.
        /// </summary>
        private void AllocateAction(PdfRenderingGraphicsState timerList, int lineID) {
            // The glyph's local matrix scales by font size, widened by horizontal scaling, and
            // lifts by the text rise; size 12 with Tz 50 gives [6 0 0 12 0 rise].
            PdfMatrix trMatrix = new PdfMatrix(timerList.FontSize * timerList.HorizontalScaling, 0, 0, timerList.FontSize, 0, timerList.TextRise);
            int glyphIndex = timerList.ExitMemory.IncreaseDisk(lineID);
            PdfMatrix glyphMatrix = new PdfMatrix(timerList.FreePackage);
            glyphMatrix.Multiply(trMatrix);
            // The first glyph of each show operation stores its matrix with the translation
            // cleared as the shared orientation and scale for the whole run.
            if (timerList.RegisterCommand.Count == 0) {
                timerList.UpdateReference = new PdfMatrix(glyphMatrix);
                timerList.UpdateReference.TX = 0;
                timerList.UpdateReference.TY = 0;
            }

            GlyphDisplayContext context = new GlyphDisplayContext();
            context.GlyphIndex = glyphIndex;
            // Each glyph stores only its translation from the combined matrix; its scale and
            // rotation come from the run's stored matrix.
            context.X = glyphMatrix.TX;
            context.Y = glyphMatrix.TY;
            timerList.RegisterCommand.Add(context);

            // An outline is attached only when the font program's SearchDialog value differs from
            // DeploymentConverter.logAvailable.
            if (timerList.ExitMemory.FontProgram.Font.SearchDialog != DeploymentConverter.logAvailable) {
                GlyphDefinition glyph = timerList.ExitMemory.FontProgram.Font.GetGlyph(glyphIndex, timerList.ExitMemory);
                context.VectorGlyph = glyph;
            }

            // Only horizontal fonts advance per glyph here; for vertical fonts only TJ numbers and
            // word spacing move the position.
            if (timerList.ExitMemory.IsHorizontal) {
                timerList.ExitMemory.GetWidthEntry(lineID, glyphWidths);
                double xdisplacement = glyphWidths[2] * 0.001;
                // Advance is (width/1000 times size plus character spacing) times horizontal
                // scaling; width 500, size 12, Tc 0 and Tz 100 give 6.
                double nextx = (xdisplacement * timerList.FontSize + timerList.CharacterSpacing) * timerList.HorizontalScaling;
                timerList.FreePackage.Translate(nextx, 0);
            }
        }

#endregion
    }
}
