/*
 * Holds the metrics, encoding table and glyph cache that every EditorTable carries, and picks
 * which concrete object to build from a stream or a name. LoadFont is the entry point: it tests
 * the stream and returns the matching loader's object, or null when no branch matches. Once a cmap
 * is set, by SelectUnicodeCmap or the Cmap setter, GetGlyphIndex turns character codes into glyph
 * indexes through LookUpGlyphIndex, with 0 meaning not found. GetGlyph then builds each glyph once
 * through BuildGlyph and serves repeats from glyphCache.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Fonts.TrueType;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.Core.Fonts;

namespace Mivoza.Pdf.Render.Pcl
{
    internal partial class EditorTable
    {
        /// <summary>
        /// Holds the CommandType last passed to GetGlyph; JoinForm exposes it read-only.
        /// </summary>
        private CommandType timerList;
        /// <summary>
        /// Exposed read-only through SearchDialog; being protected, only this type and derived
        /// types can assign it.
        /// </summary>
        protected DeploymentConverter lineID;
        private int fontCount;
        private int fontIndex;
        private int logAvailable;
        private int logMap;
        private int glyphCount;
        private string filter;
        private string childUri;
        private int valuesCollection;
        /// <summary>
        /// Table that LookUpGlyphIndex reads, so it must be non-null before any glyph index lookup.
        /// </summary>
        protected EncodingRecord cmap;
        protected string[] valuesHandle;
        protected BoundingBox bounds;
        protected UInt16 unitsPerEm;
        protected Int16 ascent;
        protected Int16 descent;
        protected Int16 lineSpacing;
        protected Int16 maxAdvanceWidth;
        protected Int16 parentOptions;
        protected Int16 underlinePosition;
        protected Int16 underlineThickness;
        protected PdfMatrix childValues;

        /// <summary>
        /// Keyed only by glyph index and filled lazily by GetGlyph.
        /// </summary>
        private Dictionary<Int32, GlyphDefinition> glyphCache;

        internal EditorTable()
        {
            // Created here so GetGlyph can read and write the cache without a null check.
            this.glyphCache = new Dictionary<Int32, GlyphDefinition>();
        }

        internal CommandType JoinForm
        {
            get { return this.timerList; }
        }

        internal DeploymentConverter SearchDialog
        {
            get { return this.lineID; }
        }

        internal Int32 FontCount
        {
            get { return this.fontCount; }
            set { this.fontCount = value; }
        }

        internal Int32 FontIndex
        {
            get { return this.fontIndex; }
            set { this.fontIndex = value; }
        }

        internal Int32 InsertClient
        {
            get { return this.logAvailable; }
            set { this.logAvailable = value; }
        }

        internal Int32 SelectMenu
        {
            get { return this.logMap; }
            set { this.logMap = value; }
        }

        internal Int32 GlyphCount
        {
            get { return this.glyphCount; }
            set { this.glyphCount = value; }
        }

        internal String DeleteServer
        {
            get { return this.filter; }
            set { this.filter = value; }
        }

        internal String ChangeAction
        {
            get { return this.childUri; }
            set { this.childUri = value; }
        }

        internal Int32 TestCondition
        {
            get { return this.valuesCollection; }
            set { this.valuesCollection = value; }
        }

        internal EncodingRecord Cmap
        {
            get { return this.cmap; }
            set { this.cmap = value; }
        }

        /// <summary>
        /// Virtual, so a derived type can supply these strings other than from the stored
        /// valuesHandle array.
        /// </summary>
        internal virtual String[] EditXmlFile
        {
            get { return this.valuesHandle; }
            set { this.valuesHandle = value; }
        }

        internal BoundingBox Bounds
        {
            get { return this.bounds; }
            set { this.bounds = value; }
        }

        internal UInt16 UnitsPerEm
        {
            get { return this.unitsPerEm; }
            set { this.unitsPerEm = value; }
        }

        internal Int16 Ascent
        {
            get { return this.ascent; }
            set { this.ascent = value; }
        }

        internal Int16 Descent
        {
            get { return this.descent; }
            set { this.descent = value; }
        }

        internal Int16 LineSpacing
        {
            get { return this.lineSpacing; }
            set { this.lineSpacing = value; }
        }

        internal Int16 MaxAdvanceWidth
        {
            get { return this.maxAdvanceWidth; }
            set { this.maxAdvanceWidth = value; }
        }

        internal Int16 DisableNode
        {
            get { return this.parentOptions; }
            set { this.parentOptions = value; }
        }

        internal Int16 UnderlinePosition
        {
            get { return this.underlinePosition; }
            set { this.underlinePosition = value; }
        }

        internal Int16 UnderlineThickness
        {
            get { return this.underlineThickness; }
            set { this.underlineThickness = value; }
        }

        internal PdfMatrix BatchBuildSolution
        {
            get { return this.childValues; }
            set { this.childValues = value; }
        }

        /// <summary>
        /// With a stream, the result is null when the sfnt and Type 1 tests both fail and mediaType
        /// is none of the three names checked below. For example, a plain stream with mediaType
        /// "font/woff2" yields null. fontIndex is used only in the sfnt branch.
        /// </summary>
        internal static EditorTable LoadFont(Stream stream, String mediaType, String fontName, Int32 fontIndex)
        {
            EditorTable edt = null;

            if (stream != null)
            {
                var initPosition = stream.Position;

                // IsSfnt reads from the stream, so the position is restored before any parser
                // sees it. Every later branch rewinds again for the same reason.
                var isSfnt = WindowStack.IsSfnt(stream);

                stream.Position = initPosition;

                if (isSfnt)
                {
                    var initFont = new WindowStack();

                    // A null result keeps the WindowStack itself as the font. Non-null bytes are
                    // parsed again as a separate ClientQueue, and the WindowStack is then dropped.
                    var cffData = initFont.Load(stream, fontIndex);

                    if (cffData == null)
                    {
                        edt = initFont;
                    }
                    else
                    {
                        // The returned bytes get their own stream, so this second parse does not
                        // move the caller's stream.
                        var memStream = new MemoryStream(cffData);

                        var cffFont = new ClientQueue();

                        cffFont.DetachNode(memStream, true);

                        edt = cffFont;
                    }
                }
                else
                {
                    stream.Position = initPosition;

                    if (PackageScope.IsType1Font(stream))
                    {
                        stream.Position = initPosition;

                        var t1Font = new PackageScope();

                        t1Font.Load(stream);

                        edt = t1Font;
                    }
                    else if (mediaType == "application/x-font-ttf" || mediaType == "font/woff")
                    {
                        stream.Position = initPosition;

                        // Both the TrueType and the WOFF media types go to the same ClientQueue
                        // parser, which reads straight from the caller's stream rather than from a
                        // copy.
                        var ttFont = new ClientQueue();

                        ttFont.DetachNode(stream, true);

                        edt = ttFont;
                    }
                    else if (mediaType == "font/otf")
                    {
                        stream.Position = initPosition;

                        // An OTF media type reaches the same PackageScope loader as the Type 1
                        // test above, but only after that test has already failed.
                        var t2Font = new PackageScope();

                        t2Font.Load(stream);

                        edt = t2Font;
                    }
                }
            }
            else
            {
                // With no font bytes, a Type 1 media type gets a TemplateResolver, and nothing is
                // loaded into it here. Any other media type goes by the name in fontName.
                if (mediaType == "application/x-font-type1")
                {
                    edt = new TemplateResolver();
                }
                else if (TreeNodeInfo.FormatBitmap(fontName))
                {
                    // Chosen when TreeNodeInfo.FormatBitmap accepts fontName, and the font is then
                    // read by name rather than from bytes.
                    var winFont = new TreeNodeInfo();

                    winFont.DetachNode(fontName);

                    edt = winFont;
                }
                else
                {
                    // Fallback for every other name, so with a null stream the result is always a
                    // new object, never null.
                    var builtInFont = new DiskOptions();

                    builtInFont.Load(fontName);

                    edt = builtInFont;
                }
            }

            return edt;
        }

        internal virtual Int32 GetGlyphIndexByName(String glyphName)
        {
            // Here no name is resolved, and 0 is the same not-found value that LookUpGlyphIndex
            // returns.
            return 0;
        }

        internal Int32 GetGlyphIndex(Int32 charCode)
        {
            // Lookups run in a fixed order and stop at the first non-zero index.
            var glyphIndex = this.LookUpGlyphIndex(charCode);

            // Second try for single-byte codes: 0x41 with no entry of its own is retried as
            // 0xF041. Codes outside 0 to 0xFF skip this step.
            if (glyphIndex == 0 && charCode >= 0 && charCode <= 0xFF)
            {
                glyphIndex = this.LookUpGlyphIndex(0xF000 + charCode);
            }

            if (glyphIndex == 0)
            {
                // Only code 0x22EF has a substitute, the entry for 0x2026. Because 0x22EF is above
                // 0xFF, the 0xF000 retry never ran for it.
                if (charCode == 0x22EF)
                {
                    glyphIndex = this.LookUpGlyphIndex(0x2026);
                }
            }

            return glyphIndex;
        }

        /// <summary>
        /// The code is cast to Char, so only its low 16 bits are looked up, and 0x1F600 is looked
        /// up as 0xF600. cmap must be set before this is called, or the lookup throws.
        /// </summary>
        internal virtual Int32 LookUpGlyphIndex(Int32 charCode)
        {
            if (this.cmap.EncodingMap.ContainsKey((Char)charCode))
            {
                return this.cmap.EncodingMap[(Char)charCode];
            }

            // Zero doubles as the not-found value, so a code that really maps to glyph 0 looks
            // missing to GetGlyphIndex and triggers its fallbacks.
            return 0;
        }

        internal GlyphDefinition GetGlyph(Int32 glyphIndex, CommandType lineID)
        {
            // Stored before the cache check, so JoinForm reports the newest argument even on a
            // cache hit.
            this.timerList = lineID;

            // The key is only glyphIndex, so a glyph built under one CommandType is returned
            // unchanged for any later CommandType.
            if (this.glyphCache.ContainsKey(glyphIndex))
            {
                return this.glyphCache[glyphIndex];
            }

            // A cache miss calls BuildGlyph once, and its result serves every later request for
            // the same index.
            var glyph = this.BuildGlyph(glyphIndex);

            this.glyphCache[glyphIndex] = glyph;

            return glyph;
        }

        /// <summary>
        /// Selects the Unicode cmap used by LookUpGlyphIndex. If no Unicode entry exists,
        /// cmap keeps its previous value.
        /// </summary>
        internal void SelectUnicodeCmap()
        {
            // When EncodingRecords is null nothing changes, and cmap keeps its value, which may
            // still be null.
            if (this.EncodingRecords != null)
            {
                // Walks from the last record to the first, so when several records match, the one
                // with the highest index wins. Example: Unicode records (3,10) at index 0 and
                // (0,4) at index 2 give record 2.
                for (var i = this.EncodingRecords.Length - 1; i >= 0; i--)
                {
                    if (this.EncodingRecords[i] != null
                            && this.EncodingRecords[i].Encoding == PdfFontEncoding.Unicode)
                    {
                        if ((this.EncodingRecords[i].PlatformID == 3
                                    && this.EncodingRecords[i].EncodingID == 10)
                                || (this.EncodingRecords[i].PlatformID == 0
                                    && this.EncodingRecords[i].EncodingID == 4))
                        {
                            this.cmap = this.EncodingRecords[i];
                            return;
                        }
                    }
                }

                // Reached only when no Unicode record has one of those two ID pairs; it takes the
                // last Unicode record with any IDs. For example, (3,1) at index 1 wins over (0,3)
                // at index 0.
                for (var i = this.EncodingRecords.Length - 1; i >= 0; i--)
                {
                    if (this.EncodingRecords[i] != null && this.EncodingRecords[i].Encoding == PdfFontEncoding.Unicode)
                    {
                        this.cmap = this.EncodingRecords[i];
                        return;
                    }
                }
            }
        }
    }
}
