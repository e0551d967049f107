/*
 * Loads a font program from a stream and exposes its glyph outlines through the EditorTable base
 * class. Load reads the clear-text header up to a five-character marker and reads the rest of the
 * stream. It decrypts that rest with key 55665, then parses the header dictionary (matrix,
 * bounding box, code-to-name table), the lenIV value, the numbered subroutines and the named char
 * strings, in that order. Glyph IDs are byte codes 0–255: glyphNames maps a code to a name, and
 * charStrings maps that name to decrypted bytes, which DomainOptions reads through GetCharString
 * and GetSubroutine. The parsing helpers share tokenBuffer and skipTable as scratch space, so one
 * instance cannot parse two fonts at the same time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Fonts.TrueType;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.Core.Fonts;

namespace Mivoza.Pdf.Render.Pcl
{
    internal class PackageScope : EditorTable
    {
        /// <summary>
        /// Starts as a default PdfMatrix and is replaced only when the header holds a matrix array
        /// with at least six numbers.
        /// </summary>
        private PdfMatrix fontMatrix;
        /// <summary>
        /// Shared scratch space for every token read; bytes of a token beyond its 1024 slots are
        /// dropped, not stored.
        /// </summary>
        private byte[] tokenBuffer;
        /// <summary>
        /// Indexed by byte code 0–255; the header's code-to-name table can overwrite entries, and
        /// GetCharString uses the name at a code as the charStrings key.
        /// </summary>
        private string[] glyphNames;
        /// <summary>
        /// Number of leading bytes dropped when a subroutine or char string is decrypted; it stays
        /// 4 unless ParseLenIV finds a value, and -1 turns decryption into a plain copy.
        /// </summary>
        private int lenIV;
        /// <summary>
        /// Shift table for FindToken, rebuilt on every call, so no value carries over between
        /// searches.
        /// </summary>
        private int[] skipTable;

        /// <summary>
        /// Decrypted subroutines keyed by their number in the font; a repeated number overwrites
        /// the earlier entry.
        /// </summary>
        private Dictionary<int, byte[]>
            subroutines = new Dictionary<int, byte[]>();

        /// <summary>
        /// Decrypted char strings keyed by glyph name without the leading slash; a repeated name
        /// overwrites the earlier entry.
        /// </summary>
        private Dictionary<string, byte[]>
            charStrings = new Dictionary<string, byte[]>();

        private EncodingRecord[] encodingRecords;

        internal PackageScope()
        {
            fontMatrix = new PdfMatrix();
            tokenBuffer = new byte[1024];
            skipTable = new int[256];
            lenIV = 4;

            // The default name table has to exist before Load, because ParseFontDictionary writes
            // into it.
            InitializeGlyphNames();
        }

        internal override EncodingRecord[] EncodingRecords
        {
            get { return encodingRecords; }
        }

        /// <summary>
        /// Reads up to 24 bytes from the current position and returns true if their UTF-8 text
        /// contains either of two header strings. The stream is left advanced, so a caller that
        /// goes on to Load must reposition it first.
        /// </summary>
        internal static bool IsType1Font(Stream inputStream)
        {
            byte[] testHeaderBytes = new byte[24];
            inputStream.Read(testHeaderBytes, 0, testHeaderBytes.Length);
            string str = Encoding.UTF8.GetString(testHeaderBytes, 0, testHeaderBytes.Length);

            if (str.IndexOf(ProcessInvoker.SelectAssistant(14033)) == -1)
            {
                return str.IndexOf(ProcessInvoker.SelectAssistant(14054)) != -1;
            }
            return true;
        }

        /// <summary>
        /// Fills all 256 slots with one default entry and then sets names for codes 32–126 and for
        /// selected codes from 161 to 251. Codes not set here, such as 127–160, keep the default
        /// unless the font's own table supplies a name.
        /// </summary>
        private void InitializeGlyphNames()
        {
            glyphNames = new string[256];
            for (int i = 0; i < glyphNames.Length; i++)
                glyphNames[i] = ProcessInvoker.SelectAssistant(398);

            glyphNames[32] = ProcessInvoker.SelectAssistant(413);
            glyphNames[33] = ProcessInvoker.SelectAssistant(424);
            glyphNames[34] = ProcessInvoker.SelectAssistant(437);
            glyphNames[35] = ProcessInvoker.SelectAssistant(454);
            glyphNames[36] = ProcessInvoker.SelectAssistant(475);
            glyphNames[37] = ProcessInvoker.SelectAssistant(488);
            glyphNames[38] = ProcessInvoker.SelectAssistant(503);
            glyphNames[39] = ProcessInvoker.SelectAssistant(522);
            glyphNames[40] = ProcessInvoker.SelectAssistant(543);
            glyphNames[41] = ProcessInvoker.SelectAssistant(562);
            glyphNames[42] = ProcessInvoker.SelectAssistant(583);
            glyphNames[43] = ProcessInvoker.SelectAssistant(600);
            glyphNames[44] = ProcessInvoker.SelectAssistant(609);
            glyphNames[45] = ProcessInvoker.SelectAssistant(620);
            glyphNames[46] = ProcessInvoker.SelectAssistant(633);
            glyphNames[47] = ProcessInvoker.SelectAssistant(646);
            glyphNames[48] = ProcessInvoker.SelectAssistant(657);
            glyphNames[49] = ProcessInvoker.SelectAssistant(666);
            glyphNames[50] = ProcessInvoker.SelectAssistant(673);
            glyphNames[51] = ProcessInvoker.SelectAssistant(680);
            glyphNames[52] = ProcessInvoker.SelectAssistant(691);
            glyphNames[53] = ProcessInvoker.SelectAssistant(700);
            glyphNames[54] = ProcessInvoker.SelectAssistant(709);
            glyphNames[55] = ProcessInvoker.SelectAssistant(716);
            glyphNames[56] = ProcessInvoker.SelectAssistant(727);
            glyphNames[57] = ProcessInvoker.SelectAssistant(738);
            glyphNames[58] = ProcessInvoker.SelectAssistant(747);
            glyphNames[59] = ProcessInvoker.SelectAssistant(758);
            glyphNames[60] = ProcessInvoker.SelectAssistant(777);
            glyphNames[61] = ProcessInvoker.SelectAssistant(786);
            glyphNames[62] = ProcessInvoker.SelectAssistant(797);
            glyphNames[63] = ProcessInvoker.SelectAssistant(812);
            glyphNames[64] = ProcessInvoker.SelectAssistant(829);
            glyphNames[65] = ProcessInvoker.SelectAssistant(834);
            glyphNames[66] = ProcessInvoker.SelectAssistant(837);
            glyphNames[67] = ProcessInvoker.SelectAssistant(840);
            glyphNames[68] = ProcessInvoker.SelectAssistant(843);
            glyphNames[69] = ProcessInvoker.SelectAssistant(846);
            glyphNames[70] = ProcessInvoker.SelectAssistant(849);
            glyphNames[71] = ProcessInvoker.SelectAssistant(852);
            glyphNames[72] = ProcessInvoker.SelectAssistant(23);
            glyphNames[73] = ProcessInvoker.SelectAssistant(855);
            glyphNames[74] = ProcessInvoker.SelectAssistant(858);
            glyphNames[75] = ProcessInvoker.SelectAssistant(861);
            glyphNames[76] = ProcessInvoker.SelectAssistant(864);
            glyphNames[77] = ProcessInvoker.SelectAssistant(867);
            glyphNames[78] = ProcessInvoker.SelectAssistant(870);
            glyphNames[79] = ProcessInvoker.SelectAssistant(873);
            glyphNames[80] = ProcessInvoker.SelectAssistant(876);
            glyphNames[81] = ProcessInvoker.SelectAssistant(879);
            glyphNames[82] = ProcessInvoker.SelectAssistant(882);
            glyphNames[83] = ProcessInvoker.SelectAssistant(885);
            glyphNames[84] = ProcessInvoker.SelectAssistant(888);
            glyphNames[85] = ProcessInvoker.SelectAssistant(891);
            glyphNames[86] = ProcessInvoker.SelectAssistant(20);
            glyphNames[87] = ProcessInvoker.SelectAssistant(894);
            glyphNames[88] = ProcessInvoker.SelectAssistant(897);
            glyphNames[89] = ProcessInvoker.SelectAssistant(900);
            glyphNames[90] = ProcessInvoker.SelectAssistant(903);
            glyphNames[91] = ProcessInvoker.SelectAssistant(906);
            glyphNames[92] = ProcessInvoker.SelectAssistant(929);
            glyphNames[93] = ProcessInvoker.SelectAssistant(948);
            glyphNames[94] = ProcessInvoker.SelectAssistant(973);
            glyphNames[95] = ProcessInvoker.SelectAssistant(996);
            glyphNames[96] = ProcessInvoker.SelectAssistant(1017);
            glyphNames[97] = ProcessInvoker.SelectAssistant(1036);
            glyphNames[98] = ProcessInvoker.SelectAssistant(1039);
            glyphNames[99] = ProcessInvoker.SelectAssistant(1042);
            glyphNames[100] = ProcessInvoker.SelectAssistant(1045);
            glyphNames[101] = ProcessInvoker.SelectAssistant(1048);
            glyphNames[102] = ProcessInvoker.SelectAssistant(1051);
            glyphNames[103] = ProcessInvoker.SelectAssistant(1054);
            glyphNames[104] = ProcessInvoker.SelectAssistant(1057);
            glyphNames[105] = ProcessInvoker.SelectAssistant(1060);
            glyphNames[106] = ProcessInvoker.SelectAssistant(1063);
            glyphNames[107] = ProcessInvoker.SelectAssistant(1066);
            glyphNames[108] = ProcessInvoker.SelectAssistant(1069);
            glyphNames[109] = ProcessInvoker.SelectAssistant(1072);
            glyphNames[110] = ProcessInvoker.SelectAssistant(1075);
            glyphNames[111] = ProcessInvoker.SelectAssistant(1078);
            glyphNames[112] = ProcessInvoker.SelectAssistant(1081);
            glyphNames[113] = ProcessInvoker.SelectAssistant(1084);
            glyphNames[114] = ProcessInvoker.SelectAssistant(1087);
            glyphNames[115] = ProcessInvoker.SelectAssistant(1090);
            glyphNames[116] = ProcessInvoker.SelectAssistant(1093);
            glyphNames[117] = ProcessInvoker.SelectAssistant(1096);
            glyphNames[118] = ProcessInvoker.SelectAssistant(1099);
            glyphNames[119] = ProcessInvoker.SelectAssistant(1102);
            glyphNames[120] = ProcessInvoker.SelectAssistant(1105);
            glyphNames[121] = ProcessInvoker.SelectAssistant(1108);
            glyphNames[122] = ProcessInvoker.SelectAssistant(1111);
            glyphNames[123] = ProcessInvoker.SelectAssistant(1114);
            glyphNames[124] = ProcessInvoker.SelectAssistant(1133);
            glyphNames[125] = ProcessInvoker.SelectAssistant(1140);
            glyphNames[126] = ProcessInvoker.SelectAssistant(1161);
            glyphNames[161] = ProcessInvoker.SelectAssistant(1182);
            glyphNames[162] = ProcessInvoker.SelectAssistant(1203);
            glyphNames[163] = ProcessInvoker.SelectAssistant(1212);
            glyphNames[164] = ProcessInvoker.SelectAssistant(1229);
            glyphNames[165] = ProcessInvoker.SelectAssistant(1246);
            glyphNames[166] = ProcessInvoker.SelectAssistant(1253);
            glyphNames[167] = ProcessInvoker.SelectAssistant(1266);
            glyphNames[168] = ProcessInvoker.SelectAssistant(14083);
            glyphNames[169] = ProcessInvoker.SelectAssistant(1298);
            glyphNames[170] = ProcessInvoker.SelectAssistant(1321);
            glyphNames[171] = ProcessInvoker.SelectAssistant(1346);
            glyphNames[172] = ProcessInvoker.SelectAssistant(1373);
            glyphNames[173] = ProcessInvoker.SelectAssistant(1400);
            glyphNames[174] = ProcessInvoker.SelectAssistant(1429);
            glyphNames[175] = ProcessInvoker.SelectAssistant(1434);
            glyphNames[177] = ProcessInvoker.SelectAssistant(1439);
            glyphNames[178] = ProcessInvoker.SelectAssistant(1452);
            glyphNames[179] = ProcessInvoker.SelectAssistant(1465);
            glyphNames[180] = ProcessInvoker.SelectAssistant(1484);
            glyphNames[182] = ProcessInvoker.SelectAssistant(1513);
            glyphNames[183] = ProcessInvoker.SelectAssistant(1532);
            glyphNames[184] = ProcessInvoker.SelectAssistant(1545);
            glyphNames[185] = ProcessInvoker.SelectAssistant(1574);
            glyphNames[186] = ProcessInvoker.SelectAssistant(1599);
            glyphNames[187] = ProcessInvoker.SelectAssistant(1626);
            glyphNames[188] = ProcessInvoker.SelectAssistant(1655);
            glyphNames[189] = ProcessInvoker.SelectAssistant(1672);
            glyphNames[191] = ProcessInvoker.SelectAssistant(1695);
            glyphNames[193] = ProcessInvoker.SelectAssistant(1720);
            glyphNames[194] = ProcessInvoker.SelectAssistant(1731);
            glyphNames[195] = ProcessInvoker.SelectAssistant(1742);
            glyphNames[196] = ProcessInvoker.SelectAssistant(1763);
            glyphNames[197] = ProcessInvoker.SelectAssistant(1774);
            glyphNames[198] = ProcessInvoker.SelectAssistant(1787);
            glyphNames[199] = ProcessInvoker.SelectAssistant(1798);
            glyphNames[200] = ProcessInvoker.SelectAssistant(1817);
            glyphNames[202] = ProcessInvoker.SelectAssistant(1834);
            glyphNames[203] = ProcessInvoker.SelectAssistant(1843);
            glyphNames[205] = ProcessInvoker.SelectAssistant(1858);
            glyphNames[206] = ProcessInvoker.SelectAssistant(1883);
            glyphNames[207] = ProcessInvoker.SelectAssistant(1896);
            glyphNames[208] = ProcessInvoker.SelectAssistant(1907);
            glyphNames[225] = ProcessInvoker.SelectAssistant(1920);
            glyphNames[227] = ProcessInvoker.SelectAssistant(1925);
            glyphNames[232] = ProcessInvoker.SelectAssistant(1948);
            glyphNames[233] = ProcessInvoker.SelectAssistant(1961);
            glyphNames[234] = ProcessInvoker.SelectAssistant(1974);
            glyphNames[235] = ProcessInvoker.SelectAssistant(1979);
            glyphNames[241] = ProcessInvoker.SelectAssistant(2004);
            glyphNames[245] = ProcessInvoker.SelectAssistant(2009);
            glyphNames[248] = ProcessInvoker.SelectAssistant(2026);
            glyphNames[249] = ProcessInvoker.SelectAssistant(2039);
            glyphNames[250] = ProcessInvoker.SelectAssistant(2052);
            glyphNames[251] = ProcessInvoker.SelectAssistant(2057);
        }

        /// <summary>
        /// Glyph IDs are the byte codes themselves, so no mapping is applied.
        /// </summary>
        internal override int LookUpGlyphIndex(int glyphid)
        {
            return glyphid;
        }

        protected override GlyphDefinition BuildGlyph(int glyphid)
        {
            // A new DomainOptions is built for each glyph; it gets this instance so that it can
            // fetch char strings and subroutines.
            DomainOptions reader = new DomainOptions(this);
            return reader.BuildGlyph(glyphid);
        }

        /// <summary>
        /// Linear search that returns the first, lowest matching code. A missing name also yields
        /// 0, so it cannot be told apart from a match at code 0. Looking up the shared default
        /// entry returns 0 as well.
        /// </summary>
        internal override int GetGlyphIndexByName(string glyphName)
        {
            int result = 0;
            for (int index = 0; index < glyphNames.Length; index++)
            {
                if (glyphNames[index] == glyphName)
                {
                    result = index;
                    break;
                }
            }

            return result;
        }

        internal byte[] GetCharString(int glyphid)
        {
            byte[] bytes = null;

            // A code outside 0–255, or a name with no decrypted char string, gives null.
            if (glyphid >= 0 && glyphid < glyphNames.Length)
            {
                string str = glyphNames[glyphid];
                charStrings.TryGetValue(str, out bytes);
            }

            return bytes;
        }

        internal byte[] GetSubroutine(int glyphid)
        {
            // Returns null when no subroutine with that number was parsed.
            byte[] value = null;
            subroutines.TryGetValue(glyphid, out value);
            return value;
        }

        internal void Load(Stream inputStream)
        {
            // Read the font contents into a buffer and process the font.
            byte[] buffer = new byte[16384];
            // bufferlen is the index of the marker's final byte, so that byte itself falls outside
            // the range passed to ParseFontDictionary.
            int bufferlen = ReadClearText(inputStream, buffer);

            byte[] fontBytes = new byte[256000];
            // Only the first 256000 bytes after the marker are kept; the rest of the stream is not
            // read.
            int fontBytesCount = ReadEncryptedData(inputStream, fontBytes);
            // Decrypt drops the first 4 plaintext bytes, so the usable length shrinks by 4; for
            // example, 1000 bytes read leave 996 decrypted bytes.
            fontBytes = Decrypt(fontBytes, 0, fontBytesCount, 55665, 4);
            fontBytesCount -= 4;

            // The header is parsed before the encrypted part, so that the code-to-name table is in
            // place before any char string is looked up by name.
            ParseFontDictionary(buffer, bufferlen);
            // lenIV must be known before the subroutines and char strings are parsed, because both
            // use it as their decryption skip count and their minimum length.
            ParseLenIV(fontBytes, fontBytesCount);
            ParseSubroutines(fontBytes, fontBytesCount);
            ParseCharStrings(fontBytes, fontBytesCount);

            // The glyph count is the number of distinct char string names, not the 256 slots of
            // glyphNames.
            GlyphCount = charStrings.Count;
            unitsPerEm = 1000;

            // A single record with platform 3, encoding 1 and Identity_H is exposed and also set
            // as cmap.
            this.encodingRecords = new EncodingRecord[1];
            EncodingRecord encodingRecord = new EncodingRecord();
            encodingRecord.PlatformID = 3;
            encodingRecord.EncodingID = 1;
            encodingRecord.Encoding = PdfFontEncoding.Identity_H;
            encodingRecords[0] = encodingRecord;
            cmap = encodingRecord;
        }

        /// <summary>
        /// Copies bytes into buffer until the stream ends, the buffer is full, or the five bytes
        /// ending at the current byte equal the marker. The return value is the count of bytes
        /// before the marker's last byte, or the number of bytes read if no marker turns up.
        /// </summary>
        private int ReadClearText(Stream inputStream, byte[] buffer)
        {
            int count = 0;

            while (count < buffer.Length)
            {
                int nextByte = inputStream.ReadByte();
                if (nextByte == -1)
                    break;

                buffer[count] = (byte) nextByte;

                // 99 is the ASCII value of 'c', the last character of the marker.
                if (buffer[count] == 99)
                {
                    string marker = ProcessInvoker.SelectAssistant(14102);
                    // The marker is compared backwards, from its fifth character (index 4) down to
                    // its first, against the bytes ending at count.
                    var markerPointer = 4;
                    var tempPointer = count;
                    bool markerFound = true;

                    for (; (tempPointer >= 0 && markerPointer >= 0); tempPointer--, markerPointer--)
                    {
                        if (buffer[tempPointer] != marker[markerPointer])
                        {
                            markerFound = false;
                            break; 
                        }
                    }

                    // A positive markerPointer means the comparison ran off the start of the
                    // buffer first.
                    if (markerPointer > 0)
                        markerFound = false;

                    if (markerFound) break;
                }

                count++;
            }


            return count;
        }

        private int ReadEncryptedData(Stream inputStream, byte[] buffer)
        {
            int data;
            // Skips spaces, line feeds and carriage returns after the marker; the loop ends on the
            // first other byte, which has then already been consumed.
            while ((data = inputStream.ReadByte()) == 32 || data == 10 || data == 13)
            {
            }

            // Steps the stream back one byte so that this first non-whitespace byte is part of the
            // data; this needs a seekable stream with a known Length.
            inputStream.Position = inputStream.Position - 1;

            int length = (int) (inputStream.Length - inputStream.Position);
            return inputStream.Read(buffer, 0, System.Math.Min(length, buffer.Length));
        }

        /// <summary>
        /// Each output byte is the input byte XOR bits 8–15 of r, and r is then advanced as (input
        /// byte + r) * 52845 + 22719. The first skipCount plaintext bytes are dropped, so the
        /// result holds count - skipCount bytes. Only the low 16 bits of r ever affect the output,
        /// because multiplication and addition carry only upward.
        /// </summary>
        private byte[] Decrypt(byte[] data, int offset, int count, int key, int skipCount)
        {
            // A negative skip count (lenIV -1) marks bytes that are not encrypted: they are copied
            // as they are.
            if (skipCount < 0)
            {
                byte[] plain = new byte[count];
                Array.Copy(data, offset, plain, 0, count);
                return plain;
            }

            byte[] temp = new byte[count - skipCount];
            int c1 = 52845;
            int c2 = 22719;
            long r = key;
            for (int i = offset; i < offset + count; i++)
            {
                // The key stream still advances over skipped bytes; only their output is dropped.
                if ((i - offset) >= skipCount)
                {
                    temp[(i - offset) - skipCount] = (byte) (data[i] ^ (r >> 8));
                }

                r = ((((data[i] + r)*c1) + c2));
            }

            return temp;
        }

        /// <summary>
        /// Boyer–Moore–Horspool-style search that scans all of data, not just start to end. It
        /// returns the zero-based index where token begins, or -1. Each token character must be
        /// below 256 to index skipTable.
        /// </summary>
        private int FindToken(byte[] data, int start, int end, string token)
        {
            {
                for (int i = 0; i < 256; i++)
                    skipTable[i] = token.Length;
                // Each character's shift is its distance from the token's end; the last character
                // gets 0, which the comparison in the else branch below overrides.
                for (int i = 1; i <= token.Length; i++)
                    skipTable[(int) token[i - 1]] = token.Length - i;
            }

            int m = token.Length, n = data.Length;
            int i1 = m;
            int j1 = i1;
            do
            {
                // Compares from the token's end backwards; i1 and j1 are one-based, so a full
                // match leaves i1 at the zero-based start of the match.
                if (data[i1 - 1] == token[j1 - 1])
                {
                    i1--;
                    j1--;
                }
                else
                {
                    // Taking the larger of the two shifts guarantees the window moves at least one
                    // byte, even when the table entry is 0.
                    if (m - j1 + 1 > skipTable[data[i1 - 1]])
                        i1 += m - j1 + 1;
                    else
                        i1 += skipTable[data[i1 - 1]];
                    j1 = m;
                }
            } while (j1 >= 1 && i1 <= n);

            if (i1 >= n) return -1; 
            else return i1;
        }

        /// <summary>
        /// Skips spaces, CR and LF, then copies bytes up to the next such byte into token. It
        /// returns the position just after the token, which is the whitespace byte or end. A token
        /// is empty only when end is reached first.
        /// </summary>
        private int ReadToken(byte[] data, int position, int end, byte[] token, out int tokenLength)
        {
            int length = 0;


            while (position < end && (data[position] == ' ' || data[position] == '\r' || data[position] == '\n'))
            {
                position++;
            }


            while (position < end && (data[position] != ' ' && data[position] != '\r' && data[position] != '\n'))
            {
                if (length < token.Length)
                {
                    token[length] = data[position];
                    length++;
                }
                position++;
            }

            tokenLength = length;

            return position;
        }

        /// <summary>
        /// Reads one token like ReadToken and converts it as unsigned decimal digits. For example,
        /// "123" is summed from the last digit: 3*1 + 2*10 + 1*100 = 123. An empty token gives 0.
        /// </summary>
        private int ReadInt(byte[] data, int position, int end, byte[] token, out int value)
        {
            int length = 0;


            while (position < end && (data[position] == ' ' || data[position] == '\r' || data[position] == '\n'))
            {
                position++;
            }


            while (position < end && (data[position] != ' ' && data[position] != '\r' && data[position] != '\n'))
            {
                if (length < token.Length)
                {
                    token[length] = data[position];
                    length++;
                }
                position++;
            }

            value = 0;

            // length now points at the last stored digit, so the place value starts at 1 on the
            // right.
            length--;
            int exp = 1;
            for (; length >= 0; length--)
            {
                value = value + (token[length] - 48)*exp;
                exp *= 10;
            }

            return position;
        }

        /// <summary>
        /// Skips whitespace and an optional opening character, then reads numbers until a token
        /// ends with closeChar. For example, "[1 2 3]" yields tokens "1", "2" and "3]", and the
        /// result is {1, 2, 3}. Text that does not parse adds 0.
        /// </summary>
        private double[] ReadNumberArray(byte[] data, int position, int end, char openChar, char closeChar)
        {
            List<double> items = new List<double>();
            int bytes = 0;
            double value = 0;
            bool closeArray = false;

            while ((position < end) && (data[position] == ' ' || data[position] == '\r' || data[position] == '\n'))
            {
                position++;
            }


            if (position < end)
            {
                if (data[position] == openChar)
                    position++;


                do
                {
                    position = ReadToken(data, position, end, tokenBuffer, out bytes);

                    // Stops on an empty token, and also when a token reaches end, so a number that
                    // runs into the end of the data is not added.
                    if (bytes == 0 || position >= end) break;

                    if (tokenBuffer[bytes - 1] == closeChar)
                    {
                        bytes--;

                        // A closing character standing alone as its own token ends the array
                        // without adding a value.
                        if (bytes == 0) break;

                        closeArray = true;
                    }

                    double.TryParse(Encoding.UTF8.GetString(tokenBuffer, 0, bytes), NumberStyles.Float,
                        CultureInfo.InvariantCulture, out value);
                    items.Add(value);
                } while (!closeArray);
            }

            return items.ToArray();
        }

        /// <summary>
        /// Compares a byte token with text, one byte per character; the lengths must match exactly.
        /// </summary>
        private bool TokenEquals(byte[] token, int length, string text)
        {
            if (length != text.Length) return false;

            for (int i = 0; i < length; i++)
            {
                if (token[i] != text[i]) return false;
            }

            return true;
        }

        /// <summary>
        /// Walks the clear-text tokens and acts on three keys: a six-number matrix, a four-number
        /// bounding box read between braces, and a code-to-name table. The outer index is not moved
        /// past an array, so the array's tokens are read again as ordinary tokens and have no
        /// effect unless one equals a key.
        /// </summary>
        private void ParseFontDictionary(byte[] data, int dataLength)
        {
            int length = 0, index = 0;
            bool isBoundingBox = false, isMatrix = false, isEncoding = false;

            while (true)
            {
                index = ReadToken(data, index, dataLength, tokenBuffer, out length);

                if (length == 0)
                {
                    break;
                }

                if (index >= dataLength)
                    break;


                isMatrix = TokenEquals(tokenBuffer, length, ProcessInvoker.SelectAssistant(14113));

                if (isMatrix)
                {
                    double[] matrixData = ReadNumberArray(data, index, dataLength, '[', ']');

                    if (matrixData.Length >= 6)
                        this.fontMatrix = new PdfMatrix(matrixData[0],
                            matrixData[1],
                            matrixData[2],
                            matrixData[3],
                            matrixData[4],
                            matrixData[5]);
                }
                else
                {
                    isBoundingBox = TokenEquals(tokenBuffer, length, ProcessInvoker.SelectAssistant(14136));

                    if (isBoundingBox)
                    {
                        double[] bboxData = ReadNumberArray(data, index, dataLength, '{', '}');
                        if (bboxData.Length >= 4)
                            this.bounds = new BoundingBox(bboxData[0],
                                bboxData[1],
                                bboxData[2],
                                bboxData[3]);
                    }
                    else
                    {
                        isEncoding = TokenEquals(tokenBuffer, length, ProcessInvoker.SelectAssistant(14155));


                        if (isEncoding)
                        {
                            // The token after the table key decides what follows. One particular
                            // string leaves glyphNames as it is; otherwise the token is read as
                            // the table size, and only a positive size makes the entries get
                            // parsed.
                            index = ReadToken(data, index, dataLength, tokenBuffer, out length);

                            bool nameIdFound = false;
                            int nameIdStep = -1;

                            bool nameValueFound = false;

                            int nameValueId = 0;

                            bool isCh = TokenEquals(tokenBuffer, length, ProcessInvoker.SelectAssistant(14174));

                            if (!isCh)
                            {
                                int arraySize = 0;

                                int.TryParse(Encoding.UTF8.GetString(tokenBuffer, 0, length), NumberStyles.Float, CultureInfo.InvariantCulture, out arraySize);

                                if (arraySize > 0)
                                {
                                    while (true)
                                    {
                                        index = ReadToken(data, index, dataLength, tokenBuffer, out length);

                                        if (length == 0 || index >= dataLength)
                                            break;

                                        // Entries are a small state machine: the marker token sets
                                        // step 1, a following integer code sets step 2, and the
                                        // next token is stored as the name. For example, marker,
                                        // 65, /A puts "A" at code 65.
                                        nameIdFound = TokenEquals(tokenBuffer, length, ProcessInvoker.SelectAssistant(14207));

                                        if (nameIdFound)
                                            nameIdStep = 1;
                                        else if (nameIdStep == 1)
                                        {
                                            nameValueFound = int.TryParse(Encoding.UTF8.GetString(tokenBuffer, 0, length),
                                                NumberStyles.Float,
                                                CultureInfo.InvariantCulture,
                                                out nameValueId);
                                            // When the token after the marker is not an integer,
                                            // the step stays at 1, so the next token is tried as
                                            // the code.
                                            if (nameValueFound)
                                            {
                                                nameIdStep = 2;
                                            }
                                        }
                                        else if (nameIdStep == 2)
                                        {
                                            string str = Encoding.UTF8.GetString(tokenBuffer, 0, length);
                                            // The first character of the name token is cut off.
                                            // Codes outside 0–255 are read but not stored.
                                            if (nameValueId >= 0 && nameValueId < glyphNames.Length)
                                                glyphNames[nameValueId] = str.Substring(1);
                                            nameIdStep = -1;
                                        }
                                        else
                                        {
                                            // Only outside an entry (step -1) can the end string
                                            // stop the scan; otherwise the loop runs until the
                                            // tokens run out.
                                            if (TokenEquals(tokenBuffer, length, ProcessInvoker.SelectAssistant(14214)))
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the lenIV key in the decrypted data and reads the token that follows. If that
        /// token does not parse as an integer, TryParse sets lenIV to 0, not back to 4.
        /// </summary>
        private void ParseLenIV(byte[] data, int dataLength)
        {
            int position = FindToken(data, 0, dataLength, ProcessInvoker.SelectAssistant(14231));
            if (position == -1) return;

            // FindToken returns the start of the match, so the position moves six bytes forward
            // from there before the value is read.
            position += 6;
            int length = 0;
            position = ReadToken(data, position, dataLength, tokenBuffer, out length);

            if (length > 0)
            {
                bool isInt = int.TryParse(Encoding.UTF8.GetString(tokenBuffer, 0, length), NumberStyles.Float,
                    CultureInfo.InvariantCulture, out lenIV);
            }
        }

        private void ParseSubroutines(byte[] data, int dataLength)
        {
            // Reads the subroutine count that follows the key, then skips tokens until the same
            // marker token that starts each entry.
            int position = FindToken(data, 0, dataLength, ProcessInvoker.SelectAssistant(14244));
            if (position == -1) return;

            position += 6;
            int count = 0;

            position = ReadInt(data, position, dataLength, tokenBuffer, out count);

            int nameLength = 0;

            bool isValid = false;

            do
            {
                position = ReadToken(data, position, dataLength, tokenBuffer, out nameLength);

                if (nameLength == 0 || position >= dataLength)
                    break;

                isValid = TokenEquals(tokenBuffer, nameLength, ProcessInvoker.SelectAssistant(14207));
            }
            while (!isValid);

            if (isValid)
            {
                // Steps back three bytes so that ParseSubroutine, which requires its first token
                // to be that marker, reads it again.
                position -= 3;

                for (int i = 0; i < count; i++)
                {
                    // A failed entry returns early without moving past its data, and the loop
                    // still makes count calls.
                    ParseSubroutine(data, dataLength, ref position);
                }
            }
        }

        /// <summary>
        /// An entry is the marker, the subroutine number, the byte length and one separator token.
        /// One byte after the separator, exactly that many binary bytes follow, and then the rest
        /// of the line is skipped. For example, number 5 with length 23 and lenIV 4 stores 19
        /// decrypted bytes under key 5.
        /// </summary>
        private void ParseSubroutine(byte[] data, int dataLength, ref int position)
        {
            int length = 0;

            position = ReadToken(data, position, dataLength, tokenBuffer, out length);

            if (length == 0 || position >= dataLength)
                return;

            bool isValid = TokenEquals(tokenBuffer, length, ProcessInvoker.SelectAssistant(14207));

            if (!isValid)
                return;


            int keyLength = 0;

            position = ReadInt(data, position, dataLength, tokenBuffer, out keyLength);

            int valueLength = 0;

            position = ReadInt(data, position, dataLength, tokenBuffer, out valueLength);

            position = ReadToken(data, position, dataLength, tokenBuffer, out length);

            // Skips the single whitespace byte that ReadToken stopped on, so the binary data
            // starts at position.
            position = position + 1;

            // The length must be at least lenIV, so that Decrypt's output size is not negative,
            // and it must fit in the bytes that remain.
            if (valueLength < 0 || valueLength < lenIV || valueLength > dataLength - position)
                return;

            // Subroutines and char strings use key 4330 with a skip of lenIV, not the key and skip
            // used for the whole encrypted section.
            byte[] dataBytes = Decrypt(data, position, valueLength, 4330, lenIV);

            subroutines[keyLength] = dataBytes;

            position = position + valueLength;

            while (position < dataLength && data[position] != '\n' && data[position] != '\r')
            {
                position = position + 1;
            }
        }

        /// <summary>
        /// The count after the key sets how many named entries are read. Scanning forward to the
        /// first slash is needed because ParseCharString reads only an entry that starts exactly at
        /// a slash.
        /// </summary>
        private void ParseCharStrings(byte[] data, int dataLength)
        {
            int position = FindToken(data, 0, dataLength, ProcessInvoker.SelectAssistant(14257));
            if (position == -1) return;

            // The position moves twelve bytes forward from the start of the match before the count
            // is read.
            position += 12;
            int count = 0;
            position = ReadInt(data, position, dataLength, tokenBuffer, out count);

            while ((position < dataLength) && (data[position] != '/'))
            {
                position++;
            }

            for (int i = 0; i < count; i++)
            {
                ParseCharString(data, dataLength, ref position);
            }
        }

        /// <summary>
        /// An entry is a slash name, a byte length and one separator token. One byte after the
        /// separator, that many binary bytes follow, then one trailing token and whitespace,
        /// leaving position on the next entry's slash.
        /// </summary>
        private void ParseCharString(byte[] data, int dataLength, ref int position)
        {
            if (position >= data.Length || data[position] != '/') return;

            int length = 0;

            position = ReadToken(data, position, dataLength, tokenBuffer, out length);

            string key = Encoding.UTF8.GetString(tokenBuffer, 0, length);
            // The leading slash is removed, so that keys match the names stored in glyphNames.
            key = key.Substring(1);

            int readLen = 0;

            position = ReadInt(data, position, dataLength, tokenBuffer, out readLen);

            position = ReadToken(data, position, dataLength, tokenBuffer, out length);

            position = position + 1;

            // Same bounds rule as for subroutines: at least lenIV bytes, and no more than remain
            // in the data.
            if (readLen < 0 || readLen < lenIV || readLen > dataLength - position)
                return;

            byte[] dataBytes = Decrypt(data, position, readLen, 4330, lenIV);

            charStrings[key] = dataBytes;

            position = position + readLen;

            // Skips the token that closes the entry, then the whitespace after it, so the next
            // call starts on a slash.
            position = ReadToken(data, position, dataLength, tokenBuffer, out length);

            while ((position < dataLength) && (data[position] == ' ' || data[position] == '\r' || data[position] == '\n'))
            {
                position = position + 1;
            }
        }
    }
}
