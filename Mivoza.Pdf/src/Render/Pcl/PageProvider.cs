/*
 * Builds CommandType glyph sources from PDF font dictionaries for simple Type1-style fonts, Type0
 * composite fonts and Type3 fonts. Each entry point creates a CommandType and fills its metrics
 * and font program through LoadFontDescriptor, which prefers an embedded stream and otherwise
 * loads a font by name. BuildEncoding then derives the 256-entry code-to-glyph table and the
 * glyph-name table. For CID fonts, widths come from DW and W; otherwise BuildWidths produces them.
 * Widths are kept as flat ushort triples (first code, last code, width) plus a DefaultWidthEntry
 * triple. BuildEncoding must run before BuildWidths, because the branch for a font with no Widths
 * array reads the name table that BuildEncoding stores on the font.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Fonts.TrueType;
using Mivoza.Pdf.Rendering.Core.Fonts;
using Mivoza.Pdf.Services;

namespace Mivoza.Pdf.Render.Pcl
{
    /// <summary>
    /// Every member is static, and all results live on the CommandType that each entry point
    /// returns.
    /// </summary>
    internal class PageProvider
    {
        /// <summary>
        /// Entry point for simple fonts. It returns null when neither loading path produced a font;
        /// otherwise it builds the encoding and then the widths, in that order.
        /// </summary>
        internal static CommandType LoadSimpleFont(PdfCosDictionary type1FontDictionary)
        {
            // A missing BaseFont becomes the empty string, which is still passed on to the
            // name-based loaders.
            string fontName = type1FontDictionary.GetKeyValueAsString(PdfNames.BaseFont, "");

            CommandType glyphSource = new CommandType();

            // With a descriptor, its flags and metrics are read and an embedded program is
            // preferred. Without one, the font is loaded by name only and Flags are taken from the
            // loaded font.
            if (type1FontDictionary[PdfNames.FontDescriptor] is PdfCosDictionary fontDescriptor)
            {
                LoadFontDescriptor(glyphSource, fontDescriptor, null, fontName, "", false);
            }
            else
            {
                LoadStandardFont(glyphSource, fontName, false);
            }

            // This check must come before BuildEncoding and BuildWidths, both of which dereference
            // FontProgram.Font.
            if (glyphSource.FontProgram.Font == null)
            {
                return null;
            }

            BuildEncoding(glyphSource, type1FontDictionary);
            BuildWidths(glyphSource, type1FontDictionary);

            return glyphSource;
        }

        /// <summary>
        /// Entry point for Type0 fonts. Only the first DescendantFonts element is used, and it must
        /// be a dictionary whose Subtype is CIDFontType0 or CIDFontType2; any other shape yields
        /// null.
        /// </summary>
        internal static CommandType SelectAssistant(PdfCosDictionary type0FontDictionary)
        {
            PdfCosArray descendantFonts = type0FontDictionary[PdfNames.DescendantFonts] as PdfCosArray;

            if (descendantFonts == null || descendantFonts.Length == 0)
            {
                return null;
            }

            PdfCosDictionary cidFontDictionary = descendantFonts[0] as PdfCosDictionary;

            if (cidFontDictionary == null)
            {
                return null;
            }

            string cidFontSubType = cidFontDictionary.GetKeyValueAsString(PdfNames.Subtype, "");

            if (cidFontSubType != "CIDFontType0")
            {
                if (cidFontSubType != "CIDFontType2")
                {
                    return null;
                }
            }

            // Encoding is passed on unconverted because LoadCidFont accepts either a CMap name or
            // a CMap stream.
            PdfCosObject encoding = type0FontDictionary[PdfNames.Encoding];
            PdfCosStream toUnicode = type0FontDictionary[PdfNames.ToUnicode] as PdfCosStream;
            return LoadCidFont(cidFontDictionary, encoding, toUnicode);
        }

        /// <summary>
        /// Copies the descriptor metrics onto the slot, using 0 for any missing key, then calls
        /// exactly one of three loaders. Because isCidFont rules out the standard-font branch, a
        /// CID font without an embedded program always goes to LoadSystemFont.
        /// </summary>
        private static void LoadFontDescriptor(CommandType slot, PdfCosDictionary fontDescriptor, string reserved, string fontName, string fontSubType, bool isCidFont)
        {
            string baseFontName = fontName;

            slot.Flags = (int)fontDescriptor.GetKeyValueAsNumber(PdfNames.Flags, 0);
            slot.ItalicAngle = fontDescriptor.GetKeyValueAsNumber(PdfNames.ItalicAngle, 0);
            slot.Ascent = fontDescriptor.GetKeyValueAsNumber(PdfNames.Ascent, 0);
            slot.Descent = fontDescriptor.GetKeyValueAsNumber(PdfNames.Descent, 0);
            slot.CapHeight = fontDescriptor.GetKeyValueAsNumber(PdfNames.CapHeight, 0);
            slot.XHeight = fontDescriptor.GetKeyValueAsNumber(PdfNames.XHeight, 0);
            slot.MissingWidth = fontDescriptor.GetKeyValueAsNumber(PdfNames.MissingWidth, 0);

            PdfCosStream fontFile = fontDescriptor[PdfNames.FontFile] as PdfCosStream;
            PdfCosStream fontFile2 = fontDescriptor[PdfNames.FontFile2] as PdfCosStream;
            PdfCosStream fontFile3 = fontDescriptor[PdfNames.FontFile3] as PdfCosStream;
            // The priority is FontFile, then FontFile2, then FontFile3, and only the first stream
            // present is loaded. For example, a descriptor with both FontFile2 and FontFile3 loads
            // FontFile2.
            PdfCosStream fontFile4 = fontFile != null ? fontFile : fontFile2 != null ? fontFile2 : fontFile3;

            if (fontFile4 != null)
            {
                LoadEmbeddedFont(slot, baseFontName, fontSubType, fontFile4);
            }
            else if (!isCidFont && TreeNodeInfo.FormatBitmap(baseFontName))
            {
                // Reached only for non-CID fonts whose base name passes TreeNodeInfo.FormatBitmap.
                // Unlike the system path, this path replaces the descriptor Flags with the loaded
                // font's value.
                LoadStandardFont(slot, fontName, true);
            }
            else
            {
                LoadSystemFont(slot, fontName, true);
            }
        }

        /// <summary>
        /// Loads the font by name with no stream. When a font is found, Flags is overwritten with
        /// the font's InsertClient value, so descriptor flags read earlier do not survive this
        /// path.
        /// </summary>
        private static void LoadStandardFont(CommandType slot, string fontName, bool hasDescriptor)
        {
            slot.IsEmbedded = false;
            slot.FontProgram = EditorQueue.Load(null, "", fontName, 0, true);
            if (slot.FontProgram.Font != null)
            {
                slot.Flags = slot.FontProgram.Font.InsertClient;
            }
        }

        /// <summary>
        /// Makes the same load call as LoadStandardFont, but Flags keeps the value the descriptor
        /// supplied.
        /// </summary>
        private static void LoadSystemFont(CommandType slot, string fontName, bool hasDescriptor)
        {
            slot.IsEmbedded = false;
            slot.FontProgram = EditorQueue.Load(null, "", fontName, 0, true);
        }

        /// <summary>
        /// The stream's own Subtype key, when present, overrides the subtype passed in. That
        /// argument is empty for simple fonts and is the CIDFont subtype for CID fonts.
        /// </summary>
        private static bool LoadEmbeddedFont(CommandType slot, string fontName, string fontSubType, PdfCosStream fontFile)
        {
            fontSubType = fontFile.GetKeyValueAsString(PdfNames.Subtype, fontSubType);

            Stream fontFileStream = fontFile.DecodedStream;

            slot.IsEmbedded = true;
            slot.FontProgram = EditorQueue.Load(fontFileStream, fontSubType, fontName, 0, true);

            return slot.FontProgram != null;
        }

        /// <summary>
        /// Fills two parallel 256-entry tables: glyph names per code, stored as the font's
        /// EditXmlFile, and glyph ids per code, stored in slot.DisconnectProject. It first picks a
        /// cmap subtable, then resolves names from the Encoding entry, then maps codes to glyphs by
        /// a strategy chosen from the font's Subtype.
        /// </summary>
        private static void BuildEncoding(CommandType slot, PdfCosDictionary fontDictionary)
        {
            EditorTable fontInfo = slot.FontProgram.Font;

            int glyphIndex = 0, charCode = 0;

            // True exactly when bit 0x04 of Flags is set. It gates the StandardEncoding fallback
            // and several of the cmap choices below.
            bool nonSymbolicCMap = (slot.Flags & 0x04) == 0x04;

            EncodingRecord cmap = null;

            if (fontInfo.EncodingRecords != null)
            {
                cmap = fontInfo.EncodingRecords[0]; // choose first cmap by default
            }

            DeploymentConverter charsetOption = fontInfo.SearchDialog;

            // charCode serves here only as a record index. A match does not stop the loop, so the
            // last matching record wins: under timerList, records (3,1) followed by (1,0) leave
            // (1,0) selected.
            for (charCode = 0; fontInfo.EncodingRecords != null && charCode < fontInfo.EncodingRecords.Length; charCode++)
            {
                EncodingRecord eachCMap = fontInfo.EncodingRecords[charCode];

                if (charsetOption == DeploymentConverter.lineID)
                {
                    if (eachCMap.PlatformID == 7)
                    {
                        cmap = eachCMap;
                    }
                }
                else if (charsetOption == DeploymentConverter.timerList)
                {
                    if ((eachCMap.PlatformID == 1 && eachCMap.EncodingID == 0))
                    {
                        cmap = eachCMap;
                    }
                    else if (eachCMap.PlatformID == 3 && eachCMap.EncodingID == 1)
                    {
                        cmap = eachCMap;
                    }
                    else if (nonSymbolicCMap && eachCMap.PlatformID == 3 && eachCMap.EncodingID == 0)
                    {
                        cmap = eachCMap;
                    }
                }
            }

            // When the font has no encoding records, its Cmap is left unchanged.
            if (cmap != null)
            {
                fontInfo.Cmap = cmap;
            }

            // Starts as 256 nulls. A null name means the code has no name, and the name-based
            // passes below skip it.
            string[] glyphIndices = new string[256];

            ushort[] charSet = new ushort[256];

            PdfCosName encodingName = fontDictionary[PdfNames.Encoding] as PdfCosName;

            if (encodingName != null)
            {
                glyphIndices = ContextSettings.ShowStream(encodingName.Value);
            }
            else
            {
                PdfCosDictionary encodingDictionary = fontDictionary[PdfNames.Encoding] as PdfCosDictionary;
                if (encodingDictionary != null)
                {
                    PdfCosName baseEncoding = encodingDictionary[PdfNames.BaseEncoding] as PdfCosName;
                    if (baseEncoding != null)
                    {
                        glyphIndices = ContextSettings.ShowStream(baseEncoding.Value);
                    }
                    else if (!slot.IsEmbedded && !nonSymbolicCMap)
                    {
                        glyphIndices = ContextSettings.ShowStream("StandardEncoding");
                    }

                    // Differences mixes numbers and names: a number sets the current code, and
                    // each name fills that code and then advances it. For example, [32 /space
                    // /exclam 65 /A] sets codes 32, 33 and 65. Empty names and codes outside the
                    // table are skipped without advancing.
                    PdfCosArray differences = encodingDictionary[PdfNames.Differences] as PdfCosArray;
                    if (differences != null)
                    {
                        int index = 0;
                        for (charCode = 0; charCode < differences.Length; charCode++)
                        {
                            PdfCosNumber code = differences[charCode] as PdfCosNumber;

                            if (code != null)
                            {
                                index = (int)code.Value;
                            }

                            PdfCosName glyphIndexValue = differences[charCode] as PdfCosName;

                            if (glyphIndexValue != null && index >= 0 && index < glyphIndices.Length)
                            {
                                if (glyphIndexValue.Value.Length > 0)
                                {
                                    glyphIndices[index++] = glyphIndexValue.Value;
                                }
                            }
                        }
                    }
                }
                else if (!slot.IsEmbedded && !nonSymbolicCMap)
                {
                    glyphIndices = ContextSettings.ShowStream("StandardEncoding");
                }
                else if (slot.FontProgram.Font.DeleteServer == "CFF ")
                {
                    // With no Encoding entry, the font's DeleteServer tag selects one of two
                    // built-in tables through fixed ProcessInvoker ids. Any other tag leaves all
                    // names null.
                    glyphIndices = ContextSettings.ShowStream(ProcessInvoker.SelectAssistant(7119));
                }
                else if (slot.FontProgram.Font.DeleteServer == "cmap")
                {
                    glyphIndices = ContextSettings.ShowStream(ProcessInvoker.SelectAssistant(7134));
                }
            }

            // Stored now and again at the end. The final version also carries names filled in for
            // codes that map to a glyph.
            fontInfo.EditXmlFile = glyphIndices;

            // Baseline mapping: code n goes through GetGlyphIndex(n). The strategies below
            // overwrite only codes that have a name.
            for (glyphIndex = 0; glyphIndex < 256; glyphIndex++)
            {
                charSet[glyphIndex] = (ushort)fontInfo.GetGlyphIndex(glyphIndex);
            }

            // The dictionary's Subtype overrides the option taken from the font program. Type3 and
            // any subtype not listed here keep the font's own SearchDialog value.
            string subType = fontDictionary.GetKeyValueAsString(PdfNames.Subtype, "");
            if (subType == "Type1" || subType == "TrueType")
            {
                charsetOption = DeploymentConverter.lineID;
            }
            else if (subType == "MMType1")
            {
                if (fontInfo is TreeNodeInfo || fontInfo is ClientQueue)
                {
                    charsetOption = DeploymentConverter.lineID;
                }
                else
                {
                    charsetOption = DeploymentConverter.timerList;
                }
            }
            else if (subType == "CIDFontType0")
            {
                charsetOption = DeploymentConverter.lineID;
            }
            else if (subType == "CIDFontType2")
            {
                charsetOption = DeploymentConverter.timerList;
            }

            // lineID resolves names only. The by-name lookup result replaces the baseline even
            // when the font lacks that name.
            if (charsetOption == DeploymentConverter.lineID)
            {
                for (charCode = 0; charCode < 256; charCode++)
                {
                    if (glyphIndices[charCode] != null)
                    {
                        charSet[charCode] = (ushort)fontInfo.GetGlyphIndexByName(glyphIndices[charCode]);
                    }
                }
            }
            else if (charsetOption == DeploymentConverter.timerList)
            {
                // Names go through the Adobe Glyph List and then the cmap; for example, /A gives
                // 0x41 and then GetGlyphIndex(0x41). A name for which LookupGlyphCode returns 0
                // maps to glyph 0.
                if (!nonSymbolicCMap && fontInfo.Cmap != null && fontInfo.Cmap.PlatformID == 3)
                {
                    for (charCode = 0; charCode < 256; charCode++)
                    {
                        if (glyphIndices[charCode] != null)
                        {
                            int code = PdfAdobeGlyphList.LookupGlyphCode(glyphIndices[charCode]);
                            if (code == 0)
                            {
                                charSet[charCode] = 0;
                            }
                            else
                            {
                                charSet[charCode] = (ushort)fontInfo.GetGlyphIndex(code);
                            }
                        }
                    }
                }
                else if (!nonSymbolicCMap && fontInfo.Cmap != null && fontInfo.Cmap.PlatformID == 1)
                {
                    // For a platform 1 cmap, the name's position in ContextSettings.lineID is used
                    // as the code. A position of 0, or a name that is not found, falls back to a
                    // by-name lookup.
                    for (charCode = 0; charCode < 256; charCode++)
                    {
                        if (glyphIndices[charCode] != null)
                        {
                            glyphIndex = Array.IndexOf(ContextSettings.lineID, glyphIndices[charCode]);
                            if (glyphIndex <= 0)
                            {
                                charSet[charCode] = (ushort)fontInfo.GetGlyphIndexByName(glyphIndices[charCode]);
                            }
                            else
                            {
                                charSet[charCode] = (ushort)fontInfo.GetGlyphIndex(glyphIndex);
                            }
                        }
                    }
                }
                else if (fontInfo.Cmap == null || fontInfo.Cmap.Encoding != PdfFontEncoding.MacRoman)
                {
                    // Tries the name first, then the raw code when the name gives glyph 0. A
                    // MacRoman cmap reaching this point keeps the baseline mapping instead.
                    for (charCode = 0; charCode < 256; charCode++)
                    {
                        if (glyphIndices[charCode] != null)
                        {
                            charSet[charCode] = (ushort)fontInfo.GetGlyphIndexByName(glyphIndices[charCode]);
                            if (charSet[charCode] == 0)
                            {
                                charSet[charCode] = (ushort)fontInfo.GetGlyphIndex(charCode);
                            }
                        }
                    }
                }
            }

            // Gives every code that maps to a non-zero glyph a name, taken from
            // ContextSettings.filterLength at the same code.
            for (charCode = 0; charCode < 256; charCode++)
            {
                if (charSet[charCode] != 0 && glyphIndices[charCode] == null)
                {
                    glyphIndices[charCode] = ContextSettings.filterLength[charCode];
                }
            }

            // For lineID fonts with bit 0x04 set, names the glyph list does not know are replaced
            // by ContextSettings.timerList at the same code.
            if (charsetOption == DeploymentConverter.lineID)
            {
                if (nonSymbolicCMap)
                {
                    for (charCode = 0; charCode < 256; charCode++)
                    {
                        if (charSet[charCode] != 0 && glyphIndices[charCode] != null
                            && PdfAdobeGlyphList.LookupGlyphCode(glyphIndices[charCode]) == 0)
                        {
                            glyphIndices[charCode] = ContextSettings.timerList[charCode];
                        }
                    }
                }
            }

            fontInfo.EditXmlFile = glyphIndices;
            slot.DisconnectProject = charSet;
            // This is the same call LoadCidFont makes for Identity-H, but with 1 instead of 2 as
            // the second argument.
            slot.CMap = ComponentStream.CreateIdentity(true, 1);
        }

        /// <summary>
        /// Simple fonts use their widths unscaled.
        /// </summary>
        private static void BuildWidths(CommandType slot, PdfCosDictionary fontDictionary)
        {
            BuildWidths(slot, fontDictionary, 1);
        }

        /// <summary>
        /// Turns Widths into flat triples (first, last, width), one per code. For example,
        /// FirstChar 32, LastChar 34 and Widths [250 333 408] give [32,32,250, 33,33,333,
        /// 34,34,408]. Each width is multiplied and then truncated to ushort.
        /// </summary>
        private static void BuildWidths(CommandType slot, PdfCosDictionary fontDictionary, double widthMultiplier)
        {
            // Writes only the width slot of the existing DefaultWidthEntry. The whole entry is
            // replaced below when the dictionary has no Widths array.
            slot.DefaultWidthEntry[2] = (ushort)slot.MissingWidth;

            PdfCosArray widths = fontDictionary[PdfNames.Widths] as PdfCosArray;

            if (widths != null)
            {
                int firstChar = (int)fontDictionary.GetKeyValueAsNumber(PdfNames.FirstChar, 0);
                int lastChar = (int)fontDictionary.GetKeyValueAsNumber(PdfNames.LastChar, 0);

                // An invalid range collapses to the single code 0, so only the first width is
                // used.
                if (firstChar < 0 || lastChar > 255 || firstChar > lastChar)
                {
                    firstChar = lastChar = 0;
                }

                ushort width = 0;

                slot.WidthRanges = new ushort[(lastChar - firstChar + 1) * 3];

                int count = lastChar - firstChar + 1;

                // The array is sized from the code range, so if Widths is shorter, the trailing
                // triples stay all zero.
                if (count > widths.Length)
                {
                    count = widths.Length;
                }

                for (int index = 0; index < count; index++)
                {
                    width = (ushort)(widths.GetElementAsNumber(index) * widthMultiplier);
                    slot.WidthRanges[3 * index] = (ushort)(index + firstChar);
                    slot.WidthRanges[(3 * index) + 1] = (ushort)(index + firstChar);
                    slot.WidthRanges[(3 * index) + 2] = width;
                }

                return;
            }

            // Without Widths, the default entry covers codes 0 to 0xFFFF at width 1000. The ranges
            // then come from TreeNodeInfo.DeleteControl, using the base name and the name table
            // that BuildEncoding stored.
            slot.DefaultWidthEntry = new ushort[3] { 0, 0xFFFF, 1000 };
            var baseFontName = fontDictionary.GetKeyValueAsString(PdfNames.BaseFont, "");
            slot.WidthRanges = TreeNodeInfo.DeleteControl(baseFontName, slot.FontProgram.Font.EditXmlFile);
        }

        /// <summary>
        /// CID fonts require a FontDescriptor, and their encoding must be a name or a stream;
        /// otherwise the method returns null. Widths come from DW and W rather than BuildWidths,
        /// and BuildEncoding is not run.
        /// </summary>
        private static CommandType LoadCidFont(PdfCosDictionary cidFontDictionary, PdfCosObject encoding, PdfCosStream toUnicode)
        {
            CommandType glyphSource = new CommandType();

            PdfCosDictionary fontDescriptor = cidFontDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;
            if (fontDescriptor == null)
            {
                return null;
            }

            string cidFontSubType = cidFontDictionary.GetKeyValueAsString(PdfNames.Subtype, "");
            string cidBaseFontName = cidFontDictionary.GetKeyValueAsString(PdfNames.BaseFont, "");
            LoadFontDescriptor(glyphSource, fontDescriptor, "", cidBaseFontName, cidFontSubType, true);

            EditorTable fontInfo = glyphSource.FontProgram.Font;

            DeploymentConverter charcodeOption = fontInfo.SearchDialog;

            PdfCosName encodingName = encoding as PdfCosName;

            // Identity-H and Identity-V become two-byte identity CMaps that differ only in the
            // first argument. Any other name is looked up in the predefined set.
            if (encodingName != null)
            {
                if (encodingName.Value == "Identity-H")
                {
                    glyphSource.CMap = ComponentStream.CreateIdentity(true, 2);
                }
                else if (encodingName.Value == "Identity-V")
                {
                    glyphSource.CMap = ComponentStream.CreateIdentity(false, 2);
                }
                else
                {
                    glyphSource.CMap = ComponentStream.GetPredefined(encodingName.Value);
                }
            }
            else if (encoding is PdfCosStream)
            {
                // Embedded CMap streams are not parsed; only CMapName is checked. Identity gives
                // the predefined Identity CMap, any other name gives a single-byte identity CMap,
                // and a stream without CMapName gets no CMap here.
                PdfCosName cmapName = ((encoding as PdfCosStream)[PdfNames.CMapName]) as PdfCosName;
                if (cmapName != null)
                {
                    if (cmapName.Value == "Identity")
                    {
                        glyphSource.CMap = ComponentStream.GetPredefined("Identity");
                    }
                    else
                    {
                        glyphSource.CMap = ComponentStream.CreateIdentity(true, 1);
                    }
                }
            }
            else
            {
                return null;
            }

            glyphSource.IsHorizontal = glyphSource.CMap.IsHorizontal;

            // CIDToGIDMap is read only under the timerList or lockID options. A name value such as
            // /Identity is not a stream, so DisconnectProject is left unchanged.
            if (charcodeOption == DeploymentConverter.timerList || charcodeOption == DeploymentConverter.lockID)
            {
                PdfCosStream cidToGidMap = cidFontDictionary[PdfNames.CIDToGIDMap] as PdfCosStream;

                if (cidToGidMap != null)
                {
                    byte[] buffer = new byte[64];
                    PdfStream glyphSourceStream = cidToGidMap.DecodedStream;
                    // One ushort is read for every two decoded bytes, indexed by CID. A 6-byte
                    // stream gives 3 entries, and an odd trailing byte is never read.
                    glyphSource.DisconnectProject = new ushort[glyphSourceStream.Length / 2];

                    for (int index = 0; index < glyphSource.DisconnectProject.Length; index++)
                    {
                        glyphSource.DisconnectProject[index] = PdfNumberReader.ReadUShort(glyphSourceStream, buffer);
                    }
                }
            }

            // DW defaults to 1000 and becomes the catch-all triple for codes 0 to 0xFFFF.
            ushort width = (ushort)cidFontDictionary.GetKeyValueAsNumber(PdfNames.DW, 1000);

            glyphSource.DefaultWidthEntry = new ushort[3] { 0, 0xFFFF, width };

            PdfCosArray widths = cidFontDictionary[PdfNames.W] as PdfCosArray;

            // W holds groups of two forms: c followed by an array of widths for consecutive codes
            // from c, or cfirst clast w. Each group is inserted after the last triple whose first
            // code is not above the group's start.
            if (widths != null)
            {
                PdfCosArray nextArray = null;

                List<ushort> widthRanges = new List<ushort>();
                // A zero placeholder triple. Its start, 0, is never above a code, so every group
                // is inserted after it and it stays first.
                widthRanges.AddRange(new ushort[3]);

                int insertIndex = 0;

                int widthsLength = widths.Length;

                ushort charCode = 0;
                int rangeIndex = 0;
                int index = 0;

                // For example, W [1 [500 600] 10 20 700] yields [0,0,0, 1,1,500, 2,2,600,
                // 10,20,700].
                while (index + 1 < widthsLength)
                {
                    charCode = (ushort)widths.GetElementAsNumber(index);

                    PdfCosObject glyphWidths = widths[index + 1];

                    nextArray = glyphWidths as PdfCosArray;

                    insertIndex = widthRanges.Count;

                    // Walks back from the last triple while that triple's start is above charCode.
                    for (rangeIndex = widthRanges.Count - 3; rangeIndex >= 0; rangeIndex -= 3)
                    {
                        if (charCode >= widthRanges[rangeIndex])
                        {
                            break;
                        }

                        insertIndex = rangeIndex;
                    }

                    if (nextArray != null)
                    {
                        int length = nextArray.Length;
                        ushort glyphWidth;

                        for (int k = 0; k < length; k++)
                        {
                            glyphWidth = (ushort)nextArray.GetElementAsNumber(k);

                            // Each array element becomes its own one-code triple, inserted in
                            // order.
                            widthRanges.Insert(insertIndex++, (ushort)(charCode + k));
                            widthRanges.Insert(insertIndex++, (ushort)(charCode + k));
                            widthRanges.Insert(insertIndex++, glyphWidth);
                        }

                        index += 2;

                        continue;
                    }

                    // A trailing pair of two numbers with no width after it is dropped.
                    if (index + 2 >= widthsLength)
                    {
                        break;
                    }

                    ushort lastCharCode = (ushort)widths.GetElementAsNumber(index + 1);
                    ushort charWidth = (ushort)widths.GetElementAsNumber(index + 2);

                    widthRanges.Insert(insertIndex++, charCode);
                    widthRanges.Insert(insertIndex++, lastCharCode);
                    widthRanges.Insert(insertIndex++, charWidth);

                    index += 3;
                }

                glyphSource.WidthRanges = widthRanges.ToArray();
            }

            return glyphSource;
        }

        /// <summary>
        /// Type3 path: starts from an empty font program loaded with subtype "CFF " and no data.
        /// FontMatrix is applied only when it has exactly 6 entries and FontBBox only with exactly
        /// 4; otherwise the program's own values remain.
        /// </summary>
        internal static CommandType LoadType3Font(PdfCosDictionary fontDictionary)
        {
            string baseFontName = fontDictionary.GetKeyValueAsString(PdfNames.BaseFont, "");

            CommandType glyphSource = new CommandType();
            glyphSource.FontProgram = EditorQueue.Load(null, "CFF ", "", 0, false);

            TemplateResolver fontprogram = glyphSource.FontProgram.Font as TemplateResolver;

            PdfCosArray fontMatrix = fontDictionary[PdfNames.FontMatrix] as PdfCosArray;

            if (fontMatrix != null)
            {
                if (fontMatrix.Length == 6)
                {
                    double[] matrix = Control.SelectAssistant(fontMatrix);
                    fontprogram.FontMatrix = new PdfMatrix(matrix[0], matrix[1], matrix[2], matrix[3], matrix[4], matrix[5]);
                }
            }

            PdfCosArray fontBBox = fontDictionary[PdfNames.FontBBox] as PdfCosArray;

            if (fontBBox != null)
            {
                if (fontBBox.Length == 4)
                {
                    fontprogram.FontBBox = Control.SelectAssistant(fontBBox);
                }
            }

            // Runs whether or not FontBBox was read, replacing the box with its image under
            // FontMatrix.
            fontprogram.FontBBox = fontprogram.FontMatrix.TransformRectangle(fontprogram.FontBBox[0], fontprogram.FontBBox[1],
                fontprogram.FontBBox[2], fontprogram.FontBBox[3]);

            // Type3 matches none of BuildEncoding's Subtype cases, so the option from the font
            // program decides the glyph mapping.
            BuildEncoding(glyphSource, fontDictionary);
            // Scales glyph-space widths by M11 * 1000. For example, M11 = 0.001 gives a factor of
            // 1, and M11 = 0.01 turns a width of 72 into 720.
            BuildWidths(glyphSource, fontDictionary, fontprogram.FontMatrix.M11 * 1000);

            PdfCosDictionary charProcs = fontDictionary[PdfNames.CharProcs] as PdfCosDictionary;

            if (charProcs != null)
            {
                // Glyph procedures are loaded only from CharProcs.
                fontprogram.LoadGlyphStreams(charProcs);
            }

            return glyphSource;
        }
    }
}
