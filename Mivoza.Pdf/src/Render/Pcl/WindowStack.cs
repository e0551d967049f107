/*
 * Parses a TrueType or OpenType font from a seekable stream, possibly one member of a font
 * collection, into per-table objects and the font metrics held by the EditorTable base. Load
 * drives the sequence. The file header gives the start offset of each font, then the chosen font's
 * offset table and table directory are read, and each table is reached by seeking to its absolute
 * directory offset. When a CFF table is present, Load returns its raw bytes and stops; otherwise
 * it reads the tables in a fixed order, because later tables size or scale their data from head,
 * maxp and hhea, and then derives bounds, ascent, descent, line spacing and underline metrics. The
 * parsed tables stay in fields that the properties and BuildGlyph expose afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Graphics.Fonts.TrueType;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.Core.Fonts;
using Mivoza.Pdf.Services;

namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// Instance state is filled only by Load; until then the table fields and the properties that
	/// expose them stay null.
	/// </summary>
	internal class WindowStack : EditorTable
	{
		/// <summary>
		/// Scratch buffer handed to most PdfNumberReader calls below and reused across every table
		/// read of this instance.
		/// </summary>
		private byte[] buffer;
		/// <summary>
		/// Holds the result of reading the file header: SearchControl lists the stream offset at
		/// which each font's offset table starts, with a single entry for a lone font.
		/// </summary>
		private WindowDesigner collection;
		private OffsetTable offsetTable;
		private HeadTable headTable;
		private MaxpTable maxpTable;
		private CmapTable cmapTable;
		private PostTable postTable;
		private HheaTable hheaTable;
		private HmtxTable hmtxTable;
		private OS2Table os2Table;
		/// <summary>
		/// Directory of the selected font keyed by tag. Entries whose data would run past the end
		/// of the stream are left out, so a failed lookup means the table is either absent or out
		/// of range.
		/// </summary>
		private Dictionary<PdfTrueTypeTags, DirectoryEntry> tableDirectory;
		/// <summary>
		/// Glyph data offsets from loca, NumGlyphs + 1 entries, so glyph i spans entries i to i +
		/// 1; null when loca is absent.
		/// </summary>
		private int[] glyphOffsets;
		/// <summary>
		/// In-memory copy of the whole glyf table; the loca offsets index into it from position
		/// zero.
		/// </summary>
		private MemoryStream glyphData;

		/// <summary>
		/// Sets up the scratch buffer and an empty collection record; no stream is read until Load.
		/// </summary>
		internal WindowStack()
		{
			this.buffer = new byte[1024];
			this.collection = new WindowDesigner();
			this.lineID = DeploymentConverter.timerList;
		}

		/// <summary>
		/// Null before Load, when hmtx is missing, or when Load took the CFF path, which returns
		/// before ReadTables.
		/// </summary>
		internal HmtxTable BatchBuildView
		{
			get
			{
				return this.hmtxTable;
			}
		}

		/// <summary>
		/// Null when loca is absent or Load took the CFF path.
		/// </summary>
		internal int[] OrderActivator
		{
			get
			{
				return this.glyphOffsets;
			}
		}

		/// <summary>
		/// Null when glyf is absent or Load took the CFF path.
		/// </summary>
		internal MemoryStream SearchWindow
		{
			get
			{
				return this.glyphData;
			}
		}

		/// <summary>
		/// Null when no cmap table was read, so callers must check before indexing.
		/// </summary>
		internal override EncodingRecord[] EncodingRecords
		{
			get
			{
				if ((object)this.cmapTable == null)
				{
					return null;
				}

				return this.cmapTable.EncodingRecords;
			}
		}

		/// <summary>
		/// Reads the first 32-bit value and accepts only six known version tags, one of them the
		/// 'ttcf' collection tag. The stream position is not restored, so callers that keep reading
		/// must seek back themselves.
		/// </summary>
		internal static bool IsSfnt(Stream stream)
		{
			long version;
			version = PdfNumberReader.ReadUInt(stream, new byte[8]);

			if (version != 0x00010000 && version != 0x74746366 && version != 0x74727565 && version != 0x4F54544F && version != 0x74797031 && version != 0x00020000)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns the raw CFF table bytes for a CFF-based font and null for a glyf-based one,
		/// whose results go into the inherited metric fields instead. A negative fontIndex selects
		/// the first font, and an index at or past the font count throws. Example: a single-font
		/// file records one offset, so only 0 or a negative index succeeds.
		/// </summary>
		internal byte[] Load(Stream stream, int fontIndex)
		{
			this.ReadFontFileHeader(stream);

			if (fontIndex < 0)
			{
				fontIndex = 0;
			}

			if (fontIndex >= this.collection.SearchControl.Length)
			{
				throw new ArgumentOutOfRangeException("fontOrdinal");
			}

			/* seek to offset table of font */
			long seek = stream.Seek(this.collection.SearchControl[fontIndex], SeekOrigin.Begin);

			/* read offset table of font */
			this.ReadOffsetTable(stream);

			/* read font tables directory */
			this.ReadTableDirectory(stream);

			// The CFF check runs before ReadTables, so for CFF fonts no table objects, counts or
			// metrics are set and only the raw bytes come back.
			if (this.tableDirectory.ContainsKey(PdfTrueTypeTags.CFF))
			{
				return this.ReadCffTable(stream);
			}

			this.FontCount = this.collection.SearchControl.Length;
			this.FontIndex = fontIndex;

			this.ReadTables(stream);

			this.GlyphCount = (int)this.maxpTable.NumGlyphs;
			// Bounds come straight from head, in font units and in the order head stores them.
			this.bounds = new BoundingBox(this.headTable.Bounds[0], this.headTable.Bounds[1], this.headTable.Bounds[2], this.headTable.Bounds[3]);

			this.unitsPerEm = this.headTable.UnitsPerEm;

			this.ascent = (short)this.hheaTable.Ascender;
			this.descent = (short)this.hheaTable.Descender;
			// Example: ascender 900, descender -200 and line gap 100 give 900 - (-200) + 100 =
			// 1200 units.
			this.LineSpacing = (short)(this.ascent - this.descent + this.hheaTable.LineGap);

			// Fallback for fonts whose hhea ascender and descender are both zero. OS/2 typo values
			// are used if either is non-zero, otherwise the Windows values. WinDescent is read
			// unsigned, so it is negated to match the sign of the hhea descender; for example,
			// WinAscent 1900 and WinDescent 500 give ascent 1900, descent -500 and spacing 2400.
			if (this.ascent == 0 && this.descent == 0 && this.os2Table != null)
			{
				if (this.os2Table.TypoAscender != 0 || this.os2Table.TypoDescender != 0)
				{
					this.ascent = this.os2Table.TypoAscender;
					this.descent = this.os2Table.TypoDescender;
					this.lineSpacing = (short)(this.ascent - this.descent + this.os2Table.TypoLineGap);
				}
				else
				{
					this.ascent = (short)this.os2Table.WinAscent;
					this.descent = (short)(-this.os2Table.WinDescent);
					this.lineSpacing = (short)(this.ascent - this.descent);
				}
			}

			this.maxAdvanceWidth = (short)this.hheaTable.AdvanceWidthMax;
			this.parentOptions = this.lineSpacing;

			if (this.postTable != null)
			{
				// The stored position is shifted down by half the thickness, using integer
				// division; e.g. position -100 and thickness 50 give -125. Without post, these two
				// fields are not assigned here.
				this.underlinePosition = (short)(this.postTable.UnderlinePosition - this.postTable.UnderlineThickness / 2);
				this.underlineThickness = (short)this.postTable.UnderlineThickness;
			}

			this.childValues = new Graphics.PdfMatrix();
			// Called only after ReadTables has filled cmapTable.
			this.SelectUnicodeCmap();

			return null;
		}

		/// <summary>
		/// Detects a font collection by its leading tag. For a collection it records the listed
		/// start offset of each member font. Otherwise it records the position where the read began
		/// as the single font's start, so Load's seek goes back over the bytes consumed here.
		/// </summary>
		private void ReadFontFileHeader(Stream stream)
		{
			/* default font type tag is 'ttcf' */
			this.collection.PrintReference = 0x74746366;

			long position = stream.Position;

			long version = PdfNumberReader.ReadUInt(stream, this.buffer);

			if (version == 0x74746366)
			{
				// Read only to advance past the collection version to the font count.
				long ttcVersion = PdfNumberReader.ReadUInt(stream, this.buffer);
				// The count is taken from the file as is; a count of zero leaves an empty list,
				// and Load then throws for any index.
				long numFonts = PdfNumberReader.ReadUInt(stream, this.buffer);
				this.collection.SearchControl = new long[numFonts];

				for (long i = 0; i < numFonts; i++)
				{
					this.collection.SearchControl[i] = PdfNumberReader.ReadUInt(stream, this.buffer);
				}

				return;
			}

			this.collection.ReduceConfig = 0x00010000;
			this.collection.SearchControl = new long[1];
			this.collection.SearchControl[0] = position;
		}

		/// <summary>
		/// Reads the fixed offset table header; within this class only NumTables is used
		/// afterwards, to bound the directory loop.
		/// </summary>
		private void ReadOffsetTable(Stream stream)
		{
			this.offsetTable = new OffsetTable();

			this.offsetTable.SfntVersion = PdfNumberReader.ReadUInt(stream, this.buffer);
			this.offsetTable.NumTables = PdfNumberReader.ReadUShort(stream, this.buffer);
			this.offsetTable.SearchRange = PdfNumberReader.ReadUShort(stream, this.buffer);
			this.offsetTable.EntryRange = PdfNumberReader.ReadUShort(stream, this.buffer);
			this.offsetTable.RangeShift = PdfNumberReader.ReadUShort(stream, this.buffer);
		}

		/// <summary>
		/// Each directory record gives tag, checksum, absolute offset and length. The end is summed
		/// as ulong so that a large offset plus length cannot wrap and slip past the stream-length
		/// check; e.g. offset 0xFFFFFFF0 with length 0x20 ends beyond the stream and is dropped. A
		/// repeated tag keeps the last record.
		/// </summary>
		private void ReadTableDirectory(Stream stream)
		{
			this.tableDirectory = new Dictionary<PdfTrueTypeTags, DirectoryEntry>();

			for (int i = 0; i < this.offsetTable.NumTables; i++)
			{
				var directoryEntry = new DirectoryEntry();

				directoryEntry.Tag = PdfNumberReader.ReadUInt(stream, this.buffer);
				directoryEntry.CheckSum = PdfNumberReader.ReadUInt(stream, this.buffer);
				directoryEntry.Offset = PdfNumberReader.ReadUInt(stream, this.buffer);
				directoryEntry.Length = PdfNumberReader.ReadUInt(stream, this.buffer);

				ulong dirEntryEndsAt = (ulong)directoryEntry.Offset + (ulong)directoryEntry.Length;
				long len = stream.Length;

				if (dirEntryEndsAt <= (ulong)len)
				{
					this.tableDirectory[(PdfTrueTypeTags)directoryEntry.Tag] = directoryEntry;
				}
			}
		}

		/// <summary>
		/// The order follows dependencies. Head supplies UnitsPerEm for hmtx and OS/2 and
		/// IndexToLocFormat for loca, maxp supplies NumGlyphs for post and loca, and hhea supplies
		/// NumberOfHMetrics for hmtx. Head, maxp and hhea throw when missing; the other tables are
		/// optional and leave their fields null.
		/// </summary>
		private void ReadTables(Stream stream)
		{
			this.ReadHeadTable(stream);
			this.ReadMaxpTable(stream);
			this.ReadCmapTable(stream);
			this.ReadPostTable(stream);
			this.ReadHheaTable(stream);
			this.ReadHmtxTable(stream);
			this.ReadOS2Table(stream);
			this.ReadLocaTable(stream);
			this.ReadGlyfTable(stream);
		}

		private void ReadHeadTable(Stream stream)
		{
			this.headTable = new HeadTable();

			if (this.tableDirectory.ContainsKey(PdfTrueTypeTags.Head))
			{
				var directoryEntry = this.tableDirectory[PdfTrueTypeTags.Head];
				long seek = stream.Seek(directoryEntry.Offset, SeekOrigin.Begin);

				this.headTable.Version = PdfNumberReader.ReadUInt(stream, this.buffer);
				this.headTable.FontRevision = PdfNumberReader.ReadUInt(stream, this.buffer);
				// This value and the next are read only to advance the stream.
				uint checkSumAdjustment = PdfNumberReader.ReadUInt(stream, this.buffer);
				uint magicNumber = PdfNumberReader.ReadUInt(stream, this.buffer);
				this.headTable.Flags = PdfNumberReader.ReadUShort(stream, this.buffer);

				this.headTable.UnitsPerEm = PdfNumberReader.ReadUShort(stream, this.buffer);

				// Zero is rejected here because the hmtx width scaling divides by it.
				if (this.headTable.UnitsPerEm == 0)
				{
					throw new InvalidOperationException("Invalid unitsPerEm value in head table.");
				}

				this.headTable.Created1 = PdfNumberReader.ReadInt(stream, this.buffer);
				this.headTable.Created2 = PdfNumberReader.ReadInt(stream, this.buffer);
				this.headTable.Modified1 = PdfNumberReader.ReadInt(stream, this.buffer);
				this.headTable.Modified2 = PdfNumberReader.ReadInt(stream, this.buffer);

				this.headTable.Bounds = new double[4];
				this.headTable.Bounds[0] = PdfNumberReader.ReadShort(stream, this.buffer);
				this.headTable.Bounds[1] = PdfNumberReader.ReadShort(stream, this.buffer);
				this.headTable.Bounds[2] = PdfNumberReader.ReadShort(stream, this.buffer);
				this.headTable.Bounds[3] = PdfNumberReader.ReadShort(stream, this.buffer);

				this.headTable.MacStyle = PdfNumberReader.ReadUShort(stream, this.buffer);
				// Read only to advance to FontDirection.
				ushort ldescent = PdfNumberReader.ReadUShort(stream, this.buffer);
				this.headTable.FontDirection = PdfNumberReader.ReadShort(stream, this.buffer);
				this.headTable.IndexToLocFormat = PdfNumberReader.ReadShort(stream, this.buffer);
				this.headTable.GlyphDataFormat = PdfNumberReader.ReadShort(stream, this.buffer);
				return;
			}

			throw new InvalidOperationException("Missing table Head.");
		}

		private void ReadMaxpTable(Stream stream)
		{
			if (this.tableDirectory.ContainsKey(PdfTrueTypeTags.Maxp))
			{
				var directoryEntry = this.tableDirectory[PdfTrueTypeTags.Maxp];
				this.maxpTable = new MaxpTable();

				long seek = stream.Seek(directoryEntry.Offset, SeekOrigin.Begin);

				this.maxpTable.Version = PdfNumberReader.ReadInt(stream, this.buffer);
				this.maxpTable.NumGlyphs = PdfNumberReader.ReadUShort(stream, this.buffer);
				return;
			}

			throw new InvalidOperationException("Missing table Maxp.");
		}

		/// <summary>
		/// Parses each cmap subtable into its record's EncodingMap, from character code to glyph
		/// index. All records are read first, then each subtable is reached by seeking to the cmap
		/// start plus the record's offset; offsets that land before the stream or at or past its
		/// end are skipped. Formats 0, 4 and 6 add entries, while 7 to 12 and any other format add
		/// none.
		/// </summary>
		private void ReadCmapTable(Stream stream)
		{
			if (this.tableDirectory.ContainsKey(PdfTrueTypeTags.Cmap))
			{
				this.cmapTable = new CmapTable();
				var directoryEntry = this.tableDirectory[PdfTrueTypeTags.Cmap];

				long seek = stream.Seek(directoryEntry.Offset, SeekOrigin.Begin);
				this.cmapTable.Version = PdfNumberReader.ReadUShort(stream, this.buffer);
				this.cmapTable.NumTables = PdfNumberReader.ReadUShort(stream, this.buffer);
				this.cmapTable.EncodingRecords = new EncodingRecord[this.cmapTable.NumTables];

				for (int i = 0; i < this.cmapTable.NumTables; i++)
				{
					this.cmapTable.EncodingRecords[i] = new EncodingRecord();

					this.cmapTable.EncodingRecords[i].PlatformID = PdfNumberReader.ReadUShort(stream, this.buffer);
					this.cmapTable.EncodingRecords[i].EncodingID = PdfNumberReader.ReadUShort(stream, this.buffer);
					this.cmapTable.EncodingRecords[i].Offset = PdfNumberReader.ReadInt(stream, this.buffer);
					// The encoding is decided from the platform and encoding IDs alone, before the
					// subtable itself is read.
					this.cmapTable.EncodingRecords[i].Encoding = WindowStack.GetEncoding(this.cmapTable.EncodingRecords[i].PlatformID, this.cmapTable.EncodingRecords[i].EncodingID);
				}

				for (int i = 0; i < this.cmapTable.NumTables; i++)
				{
					if (directoryEntry.Offset + this.cmapTable.EncodingRecords[i].Offset < 0) continue;
					if (directoryEntry.Offset + this.cmapTable.EncodingRecords[i].Offset >= stream.Length) continue;

					long seekR = stream.Seek(directoryEntry.Offset + this.cmapTable.EncodingRecords[i].Offset, SeekOrigin.Begin);

					this.cmapTable.EncodingRecords[i].Format = PdfNumberReader.ReadUShort(stream, this.buffer);
					// Subtable length in bytes, used by format 4 to size its trailing glyph index
					// array.
					int nlength = (int)PdfNumberReader.ReadUShort(stream, this.buffer);
					this.cmapTable.EncodingRecords[i].Language = PdfNumberReader.ReadUShort(stream, this.buffer);

					switch (this.cmapTable.EncodingRecords[i].Format)
					{
						case 7:
							break;
						case 8:
							break;
						case 9:
							break;
						case 10:
							break;
						case 11:
							break;
						case 12:
							break;
						case 0:
							{
								// Format 0 is a fixed 256-byte array, one glyph index byte for
								// each code from 0 to 255.
								for (ushort k = 0; k < 256; k++)
								{
									this.cmapTable.EncodingRecords[i].EncodingMap[(char)k] = PdfNumberReader.ReadByte(stream);
								}
								break;
							}

						case 4:
							{
								// The stored value is twice the segment count, hence the halving.
								// The three values after it are read only to advance the stream.
								ushort cnt = (ushort)(PdfNumberReader.ReadUShort(stream, this.buffer) / 2);
								ushort mult = PdfNumberReader.ReadUShort(stream, this.buffer);
								ushort serrange = PdfNumberReader.ReadUShort(stream, this.buffer);
								ushort ndx = PdfNumberReader.ReadUShort(stream, this.buffer);

								ushort[] startCode = new ushort[cnt];
								ushort[] endCode = new ushort[cnt];
								int[] idDelta = new int[cnt];
								ushort[] idRangeOffset = new ushort[cnt];

								for (ushort k = 0; k < cnt; k++)
								{
									endCode[k] = PdfNumberReader.ReadUShort(stream, this.buffer);
								}

								// Reserved value between the end-code and start-code arrays, read
								// to skip it.
								ushort pad = PdfNumberReader.ReadUShort(stream, this.buffer);

								ushort mapped = 0;

								for (ushort k = 0; k < cnt; k++)
								{
									startCode[k] = PdfNumberReader.ReadUShort(stream, this.buffer);

									if (endCode[k] != ushort.MaxValue)
									{
										mapped += (ushort)(endCode[k] - startCode[k] + 1);
									}
								}

								for (ushort k = 0; k < cnt; k++)
								{
									idDelta[k] = PdfNumberReader.ReadShort(stream, this.buffer);
								}

								for (ushort k = 0; k < cnt; k++)
								{
									idRangeOffset[k] = PdfNumberReader.ReadUShort(stream, this.buffer);
								}

								// Leaves the byte size of the trailing glyph index array: 16 bytes
								// of fixed header and pad, plus four 2-byte arrays per segment.
								// Example: length 56 with 4 segments gives 56 - 48 = 8 bytes, so 4
								// entries. A negative result is clamped to an empty array.
								nlength -= (cnt * 8 + 16);

								if (nlength <= 0) nlength = 0;

								ushort[] idCollection = new ushort[nlength / 2];

								for (int k = 0; k < idCollection.Length; k++)
								{
									idCollection[k] = PdfNumberReader.ReadUShort(stream, this.buffer);
								}

								int chcntr = 0;

								// Any segment ending at 0xFFFF is skipped entirely, which also
								// keeps the ushort loop counter from wrapping past its end. A
								// segment whose start exceeds its end maps nothing.
								for (int k = 0; k < cnt; k++)
								{
									if (endCode[k] != ushort.MaxValue)
									{
										for (ushort l = startCode[k]; l <= endCode[k]; l++)
										{
											ushort idVal = 0;

											if (idRangeOffset[k] > 0)
											{
												// Turns the offset, counted in bytes from this
												// segment's own idRangeOffset slot, into an index
												// into the glyph index array: half the offset, plus
												// k, minus the segment count, plus the distance from
												// the start code. Example: 4 segments, k = 1, offset
												// 8 and the start code itself give (8 + 4) / 2 - 5 +
												// 0 = 1. Indexes out of range leave glyph 0.
												int ndxa = ((idRangeOffset[k] + (k + 1) * 2) / 2
													- (cnt + 1) + (l - startCode[k])) % 65536;

												if (ndxa >= 0 && ndxa < idCollection.Length)
												{
													idVal = idCollection[ndxa];

													// A zero entry stays zero; only non-zero entries get
													// the delta added, wrapped to 16 bits.
													if (idVal != 0)
													{
														idVal = (ushort)((idVal + idDelta[k]) % 65536);
													}
												}
											}
											else
											{
												// Direct mapping is the code plus the delta, reduced
												// to 16 bits; e.g. code 65 with delta -29 gives
												// glyph 36.
												idVal = (ushort)((l + idDelta[k]) % 65536);
											}

											this.cmapTable.EncodingRecords[i].EncodingMap[(char)l] = idVal;

											// Codes 0xF001 to 0xF8FF also map their low byte
											// unless that byte already has an entry; e.g. 0xF041
											// also fills 0x41 when 0x41 is still unmapped. A later
											// segment that covers the low code itself overwrites
											// it, since the assignment above is unconditional.
											if (l >= 0xF001 && l < 0xF900)
											{
												ushort usl = (ushort)(l & 0xFF);

												if (!this.cmapTable.EncodingRecords[i].EncodingMap.ContainsKey((char)usl))
												{
													this.cmapTable.EncodingRecords[i].EncodingMap[(char)usl] = idVal;
												}
											}

											chcntr++;
										}
									}
								}

								break;
							}

						case 6:
							{
								// Format 6 maps a contiguous run of codes starting at firstCode,
								// one glyph index per code.
								ushort firstCode = PdfNumberReader.ReadUShort(stream, this.buffer);
								ushort entryCount = PdfNumberReader.ReadUShort(stream, this.buffer);

								for (ushort k = 0; k < entryCount; k++)
								{
									this.cmapTable.EncodingRecords[i].EncodingMap[(char)(k + firstCode)] = PdfNumberReader.ReadUShort(stream, this.buffer);
								}

								break;
							}
					}
				}
			}

			return;
		}

		/// <summary>
		/// Optional. Only the fixed header is read. GlyphNames is sized from maxp's glyph count, so
		/// maxp must be read first, and it is not filled here; the four memory values are read only
		/// to advance the stream.
		/// </summary>
		private void ReadPostTable(Stream stream)
		{
			if (this.tableDirectory.ContainsKey(PdfTrueTypeTags.Post))
			{
				this.postTable = new PostTable();
				var directoryEntry = this.tableDirectory[PdfTrueTypeTags.Post];
				this.postTable.GlyphNames = new string[this.maxpTable.NumGlyphs];

				long seek = stream.Seek(directoryEntry.Offset, SeekOrigin.Begin);

				this.postTable.Version = PdfNumberReader.ReadUInt(stream, this.buffer);
				this.postTable.ItalicAngle = PdfNumberReader.ReadUInt(stream, this.buffer);
				this.postTable.UnderlinePosition = PdfNumberReader.ReadShort(stream, this.buffer);
				this.postTable.UnderlineThickness = PdfNumberReader.ReadShort(stream, this.buffer);
				this.postTable.IsFixedPitch = PdfNumberReader.ReadUInt(stream, this.buffer);

				uint memUsage1 = PdfNumberReader.ReadUInt(stream, this.buffer);
				uint memUsage2 = PdfNumberReader.ReadUInt(stream, this.buffer);
				uint memUsage3 = PdfNumberReader.ReadUInt(stream, this.buffer);
				uint memUsage4 = PdfNumberReader.ReadUInt(stream, this.buffer);
			}
		}

		/// <summary>
		/// Required, so it throws when missing. The four reserved values are read only so that
		/// MetricDataFormat and NumberOfHMetrics are taken from the right place.
		/// </summary>
		private void ReadHheaTable(Stream stream)
		{
			if (this.tableDirectory.ContainsKey(PdfTrueTypeTags.Hhea))
			{
				this.hheaTable = new HheaTable();
				var directoryEntry = this.tableDirectory[PdfTrueTypeTags.Hhea];

				long seek = stream.Seek(directoryEntry.Offset, SeekOrigin.Begin);

				this.hheaTable.Version = PdfNumberReader.ReadUInt(stream, this.buffer);
				this.hheaTable.Ascender = PdfNumberReader.ReadShort(stream, this.buffer);
				this.hheaTable.Descender = PdfNumberReader.ReadShort(stream, this.buffer);
				this.hheaTable.LineGap = PdfNumberReader.ReadShort(stream, this.buffer);
				this.hheaTable.AdvanceWidthMax = PdfNumberReader.ReadUShort(stream, this.buffer);
				this.hheaTable.MinLeftSideBearing = PdfNumberReader.ReadShort(stream, this.buffer);
				this.hheaTable.MinRightSideBearing = PdfNumberReader.ReadShort(stream, this.buffer);
				this.hheaTable.XMaxExtent = PdfNumberReader.ReadShort(stream, this.buffer);
				this.hheaTable.CaretSlopRise = PdfNumberReader.ReadShort(stream, this.buffer);
				this.hheaTable.CaretSlopRun = PdfNumberReader.ReadShort(stream, this.buffer);
				this.hheaTable.CaretOffset = PdfNumberReader.ReadShort(stream, this.buffer);

				short reserved1 = PdfNumberReader.ReadShort(stream, this.buffer);
				short reserved2 = PdfNumberReader.ReadShort(stream, this.buffer);
				short reserved3 = PdfNumberReader.ReadShort(stream, this.buffer);
				short reserved4 = PdfNumberReader.ReadShort(stream, this.buffer);

				this.hheaTable.MetricDataFormat = PdfNumberReader.ReadShort(stream, this.buffer);
				this.hheaTable.NumberOfHMetrics = PdfNumberReader.ReadUShort(stream, this.buffer);
			}
			else
			{
				throw new InvalidOperationException("Missing table Hhea.");
			}
		}

		/// <summary>
		/// Optional. Reads NumberOfHMetrics pairs of advance width and left side bearing, keeping
		/// the raw advance and a copy scaled to 1000 units per em, rounded half up. Example:
		/// advance 1229 at 2048 units per em gives 1229 * 1000 / 2048 + 0.5 = 600.6, stored as 600.
		/// Glyphs beyond NumberOfHMetrics get no entry.
		/// </summary>
		private void ReadHmtxTable(Stream stream)
		{
			if (this.tableDirectory.ContainsKey(PdfTrueTypeTags.Hmtx))
			{
				this.hmtxTable = new HmtxTable();
				var directoryEntry = this.tableDirectory[PdfTrueTypeTags.Hmtx];

				long seek = stream.Seek(directoryEntry.Offset, SeekOrigin.Begin);

				this.hmtxTable.Widths = new ushort[this.hheaTable.NumberOfHMetrics];
				this.hmtxTable.AdvanceWidth = new ushort[this.hheaTable.NumberOfHMetrics];
				this.hmtxTable.LeftSideBearing = new short[this.hheaTable.NumberOfHMetrics];

				for (int i = 0; i < this.hmtxTable.Widths.Length; i++)
				{
					ushort advW = PdfNumberReader.ReadUShort(stream, this.buffer);
					this.hmtxTable.Widths[i] = (ushort)(advW * 1000.0 / this.headTable.UnitsPerEm + 0.5);
					this.hmtxTable.AdvanceWidth[i] = advW;
					this.hmtxTable.LeftSideBearing[i] = PdfNumberReader.ReadShort(stream, this.buffer);
				}
			}
		}

		/// <summary>
		/// Optional. Fields are read in file order, and the version decides how far the read goes.
		/// Versions above 0 add the two code page ranges, which otherwise stay 0, and versions
		/// above 1 add XHeight and CapHeight.
		/// </summary>
		private void ReadOS2Table(Stream stream)
		{
			if (this.tableDirectory.ContainsKey(PdfTrueTypeTags.OS2))
			{
				this.os2Table = new OS2Table();
				var directoryEntry = this.tableDirectory[PdfTrueTypeTags.OS2];

				long seek = stream.Seek(directoryEntry.Offset, SeekOrigin.Begin);

				int version = PdfNumberReader.ReadUShort(stream, this.buffer);

				this.os2Table.AvgCharWidth = PdfNumberReader.ReadShort(stream, this.buffer);
				this.os2Table.WeightClass = PdfNumberReader.ReadUShort(stream, this.buffer);
				this.os2Table.WidthClass = PdfNumberReader.ReadUShort(stream, this.buffer);
				this.os2Table.Type = PdfNumberReader.ReadShort(stream, this.buffer);
				this.os2Table.SubscriptXSize = PdfNumberReader.ReadShort(stream, this.buffer);
				this.os2Table.SubscriptYSize = PdfNumberReader.ReadShort(stream, this.buffer);
				this.os2Table.SubscriptXOffset = PdfNumberReader.ReadShort(stream, this.buffer);
				this.os2Table.SubscriptYOffset = PdfNumberReader.ReadShort(stream, this.buffer);
				this.os2Table.SuperscriptXSize = PdfNumberReader.ReadShort(stream, this.buffer);
				this.os2Table.SuperscriptYSize = PdfNumberReader.ReadShort(stream, this.buffer);
				this.os2Table.SuperscriptXOffset = PdfNumberReader.ReadShort(stream, this.buffer);
				this.os2Table.SuperscriptYOffset = PdfNumberReader.ReadShort(stream, this.buffer);
				this.os2Table.StrikeoutSize = PdfNumberReader.ReadShort(stream, this.buffer);
				this.os2Table.StrikeoutPosition = PdfNumberReader.ReadShort(stream, this.buffer);
				this.os2Table.FamilyClass = PdfNumberReader.ReadShort(stream, this.buffer);

				this.os2Table.Panose = new byte[10];
				int pread = stream.Read(this.os2Table.Panose, 0, 10);

				// Skips the 16 bytes between Panose and VendorID.
				long seekR = stream.Seek(16, SeekOrigin.Current);

				this.os2Table.VendorID = new byte[4];
				int vread = stream.Read(this.os2Table.VendorID, 0, 4);

				this.os2Table.Selection = PdfNumberReader.ReadUShort(stream, this.buffer);
				this.os2Table.FirstCharIndex = PdfNumberReader.ReadUShort(stream, this.buffer);
				this.os2Table.LastCharIndex = PdfNumberReader.ReadUShort(stream, this.buffer);
				this.os2Table.TypoAscender = PdfNumberReader.ReadShort(stream, this.buffer);
				this.os2Table.TypoDescender = PdfNumberReader.ReadShort(stream, this.buffer);
				this.os2Table.TypoLineGap = PdfNumberReader.ReadShort(stream, this.buffer);
				// Derived rather than read: e.g. typo ascender 800, descender -200 and line gap 90
				// give 1090.
				this.os2Table.TypoLeading = (short)(this.os2Table.TypoAscender - this.os2Table.TypoDescender + this.os2Table.TypoLineGap);
				this.os2Table.WinAscent = PdfNumberReader.ReadUShort(stream, this.buffer);
				this.os2Table.WinDescent = PdfNumberReader.ReadUShort(stream, this.buffer);

				this.os2Table.CodePageRange1 = 0;
				this.os2Table.CodePageRange2 = 0;

				if (version > 0)
				{
					this.os2Table.CodePageRange1 = (int)PdfNumberReader.ReadUInt(stream, this.buffer);
					this.os2Table.CodePageRange2 = (int)PdfNumberReader.ReadUInt(stream, this.buffer);
				}

				if (version > 1)
				{
					this.os2Table.XHeight = PdfNumberReader.ReadShort(stream, this.buffer);
					this.os2Table.CapHeight = PdfNumberReader.ReadShort(stream, this.buffer);
				}
				else
				{
					// Tables without CapHeight get 70% of the em, truncated; e.g. 2048 units gives
					// 1433.
					this.os2Table.CapHeight = (int)(0.7 * this.headTable.UnitsPerEm);
				}
			}
		}

		/// <summary>
		/// Reads NumGlyphs + 1 offsets so that the last glyph's length is the difference of its two
		/// entries. Format 0 stores offsets halved, so each is doubled (0x0010 becomes 32). Format
		/// 1 stores them in full, and any other format leaves all offsets zero.
		/// </summary>
		private void ReadLocaTable(Stream stream)
		{
			if (this.tableDirectory.ContainsKey(PdfTrueTypeTags.Loca))
			{
				var directoryEntry = this.tableDirectory[PdfTrueTypeTags.Loca];
				this.glyphOffsets = new int[this.maxpTable.NumGlyphs + 1];

				long seek = stream.Seek(directoryEntry.Offset, SeekOrigin.Begin);

				if (this.headTable.IndexToLocFormat == 0)
				{
					for (int i = 0; i < this.glyphOffsets.Length; i++)
					{
						this.glyphOffsets[i] = PdfNumberReader.ReadUShort(stream, this.buffer) * 2;
					}
				}
				else if (this.headTable.IndexToLocFormat == 1)
				{
					for (int i = 0; i < this.glyphOffsets.Length; i++)
					{
						this.glyphOffsets[i] = (int)PdfNumberReader.ReadUInt(stream, this.buffer);
					}
				}
			}
		}

		/// <summary>
		/// Copies the whole glyf table into a MemoryStream that outlives the source stream. Its
		/// length comes from the directory entry, which was already checked against the stream
		/// length.
		/// </summary>
		private void ReadGlyfTable(Stream stream)
		{
			if (this.tableDirectory.ContainsKey(PdfTrueTypeTags.Glyf))
			{
				var directoryEntry = this.tableDirectory[PdfTrueTypeTags.Glyf];
				var glyf = new byte[directoryEntry.Length];

				long seek = stream.Seek(directoryEntry.Offset, SeekOrigin.Begin);
				int gread = stream.Read(glyf, 0, glyf.Length);

				this.glyphData = new MemoryStream(glyf);
			}
		}

		/// <summary>
		/// Returns the CFF table's raw bytes, or null when there is none; Load only calls it after
		/// finding the tag.
		/// </summary>
		private byte[] ReadCffTable(Stream stream)
		{
			byte[] cffTable = null;

			if (this.tableDirectory.ContainsKey(PdfTrueTypeTags.CFF))
			{
				var directoryEntry = this.tableDirectory[PdfTrueTypeTags.CFF];
				cffTable = new byte[directoryEntry.Length];

				long seek = stream.Seek(directoryEntry.Offset, SeekOrigin.Begin);
				int gread = stream.Read(cffTable, 0, cffTable.Length);
			}

			return cffTable;
		}

		/// <summary>
		/// Maps a cmap platform ID and encoding ID pair to a PdfFontEncoding, and pairs not listed
		/// give None. Example: (3, 1) and (3, 10) give Unicode, (3, 0) gives Symbol and (1, 0)
		/// gives MacRoman. Encoding ID -1 selects Unicode only for platforms 0 and 2.
		/// </summary>
		internal static PdfFontEncoding GetEncoding(int platformId, int encodingId)
		{
			if (platformId == 2)
			{
				if (encodingId == -1)
				{
					return PdfFontEncoding.Unicode;
				}
			}

			if (platformId == 0 && encodingId == -1)
			{
				return PdfFontEncoding.Unicode;
			}

			if (platformId == 1 && encodingId == 0)
			{
				return PdfFontEncoding.MacRoman;
			}

			if (platformId == 3 && encodingId == 0)
			{
				return PdfFontEncoding.Symbol;
			}

			if (platformId == 3 && encodingId == 10)
			{
				return PdfFontEncoding.Unicode;
			}

			if (platformId == 3 && encodingId == 1)
			{
				return PdfFontEncoding.Unicode;
			}

			if (platformId == 3 && encodingId == 2)
			{
				return PdfFontEncoding.ShiftJIS;
			}

			if (platformId == 3 && encodingId == 3)
			{
				return PdfFontEncoding.Prc;
			}

			if (platformId == 3 && encodingId == 4)
			{
				return PdfFontEncoding.Big5;
			}

			if (platformId == 3 && encodingId == 5)
			{
				return PdfFontEncoding.Wansung;
			}

			if (platformId == 3 && encodingId == 6)
			{
				return PdfFontEncoding.Johab;
			}

			return PdfFontEncoding.None;
		}

		/// <summary>
		/// Creates a new ComponentSite over this instance for each call and returns its result for
		/// the given glyph index.
		/// </summary>
		protected override GlyphDefinition BuildGlyph(int glyphIndex)
		{
			var drv = new ComponentSite(this);
			return drv.BuildGlyph(glyphIndex);
		}
	}
}
