using System;
using System.Collections.Generic;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Render.Pcl
{
    /// <summary>
    /// Class, which describes a character map stream.
    /// </summary>
    internal partial class ComponentStream
    {
        /// <summary>
        /// Holds id.
        /// </summary>
        private string name;

        /// <summary>
        /// Holds parent stream.
        /// </summary>
        private ComponentStream parent;

        /// <summary>
        /// Holds whether the map is for horizontal writing.
        /// </summary>
        private bool isHorizontal;

        /// <summary>
        /// Holds code ranges.
        /// </summary>
        private List<TreeNodeResolver> codeRanges;

        /// <summary>
        /// Holds mapping records.
        /// </summary>
        private List<SymbolContext> mappingRecords;

        /// <summary>
        /// Holds indexed codepoints used by mapping records.
        /// </summary>
        private List<ushort> indexedCodepoints;

        /// <summary>
        /// Initializes a new instance of the ComponentStream class.
        /// </summary>
        internal ComponentStream()
        {
            // init lists
            this.codeRanges = new List<TreeNodeResolver>();
            this.mappingRecords = new List<SymbolContext>();
            this.indexedCodepoints = new List<ushort>();
        }

        /// <summary>
        /// Gets or sets id.
        /// </summary>
        internal string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        /// <summary>
        /// Gets or sets parent stream.
        /// </summary>
        internal ComponentStream Parent
        {
            get { return this.parent; }
            set { this.parent = value; }
        }

        /// <summary>
        /// Gets or sets whether the map is for horizontal writing.
        /// </summary>
        internal bool IsHorizontal
        {
            get { return this.isHorizontal; }
            set { this.isHorizontal = value; }
        }

        /// <summary>
        /// Gets code ranges.
        /// </summary>
        internal List<TreeNodeResolver> CodeRanges
        {
            get { return this.codeRanges; }
        }

        /// <summary>
        /// Gets mapping records.
        /// </summary>
        internal List<SymbolContext> MappingRecords
        {
            get { return this.mappingRecords; }
        }

        /// <summary>
        /// Gets indexed codepoints used by mapping records.
        /// </summary>
        internal List<ushort> IndexedCodepoints
        {
            get { return this.indexedCodepoints; }
        }

        /// <summary>
        /// Adds an indexed codepoint.
        /// </summary>
        /// <param name="value">Codepoint.</param>
        /// <returns>Value indicating whether the codepoint was added.</returns>
        private bool AddIndexedCodepoint(ushort value)
        {
            // 65536 codepoints is the max
            if (this.indexedCodepoints.Count >= 65536)
            {
                return false;
            }

            this.indexedCodepoints.Add(value);

            return true;
        }

        /// <summary>
        /// Adds mapping record.
        /// </summary>
        /// <param name="start">Start code.</param>
        /// <param name="end">End code.</param>
        /// <param name="kind">Record kind.</param>
        /// <param name="offset">Record offset.</param>
        internal void AddRecord(ushort start, ushort end, PackageSettings kind, ushort offset)
        {
            // An empty or inverted range adds no record.
            if (start > end)
            {
                return;
            }

            // Records span at most 16383 codes past their start because that is the largest length
            // a 14-bit field can hold, matching the packed record form used by the predefined
            // maps. Longer ranges are split recursively, and the offset of the second part
            // advances by the same 16383 so that the values stay continuous.
            if (end - start > 16383)
            {
                // using max record length
                this.AddRecord(start, (ushort)(start + 16383), kind, offset);
                this.AddRecord((ushort)(start + 16383), end, kind, (ushort)(offset + 16383));

                return;
            }

            SymbolContext symbolContext = new SymbolContext();
            symbolContext.Start = start;
            symbolContext.Length = (ushort)(end - start);
            symbolContext.Kind = kind;
            symbolContext.Offset = offset;

            this.mappingRecords.Add(symbolContext);
        }

        /// <summary>
        /// Adds mapping record for a code range.
        /// </summary>
        /// <param name="start">Start code.</param>
        /// <param name="end">End code.</param>
        /// <param name="offset">Record offset.</param>
        internal void AddMapping(ushort start, ushort end, ushort offset)
        {
            // A single code is stored with the single-code kind and a longer span with the range
            // kind. Optimize relies on this distinction when it merges neighbours.
            this.AddRecord(start, end, end - start == 0 ? PackageSettings.timerList : PackageSettings.lineID, offset);
        }

        /// <summary>
        /// Optimizes mapping records.
        /// </summary>
        internal void Optimize()
        {
            // leave if nothing to optimize
            if (this.mappingRecords.Count <= 1)
            {
                return;
            }

            // Sorting by start code must come first because merging only looks at the neighbouring
            // record, and the binary searches in MapCode and MapCodeToValues require sorted
            // records.
            this.mappingRecords.Sort(SymbolContext.Compare);

            // Records are compacted in place. last is the index of the record currently being
            // extended, and every record that cannot be merged is copied to ++last.
            int last = 0;

            int current = 1;
            SymbolContext record = this.mappingRecords[current];

            for (; current < this.mappingRecords.Count; current++)
            {
                record = this.mappingRecords[current];

                // can optimize with last record
                if (record.Kind == PackageSettings.filterLength)
                {
                    this.mappingRecords[++last] = this.mappingRecords[current];
                }
                else if (this.mappingRecords[last].End + 1 == this.mappingRecords[current].Start)
                {
                    // optimize
                    if (this.mappingRecords[last].End - this.mappingRecords[last].Start +
                        this.mappingRecords[last].Offset + 1 == this.mappingRecords[current].Offset)
                    {
                        // ranges
                        if (this.mappingRecords[last].Kind == PackageSettings.timerList ||
                            this.mappingRecords[last].Kind == PackageSettings.lineID)
                        {
                            // The merged span must stay within the 16383 record length limit.
                            // Otherwise the records are kept apart.
                            if (this.mappingRecords[current].End - this.mappingRecords[last].Start <= 16383)
                            {
                                this.mappingRecords[last].Kind = PackageSettings.lineID;
                                this.mappingRecords[last].Length = (ushort)(this.mappingRecords[current].End - this.mappingRecords[last].Start);

                                continue;
                            }
                        }

                        if (this.mappingRecords[last].Kind == PackageSettings.lockID)
                        {
                            if (this.mappingRecords[current].Kind == PackageSettings.timerList)
                            {
                                if (this.mappingRecords[current].End - this.mappingRecords[last].Start <= 16383)
                                {
                                    // The current value is appended to the indexed codepoints of
                                    // the last record only when there is room. If the list is
                                    // full, the record is copied over unchanged.
                                    if (this.AddIndexedCodepoint(this.mappingRecords[current].Offset))
                                    {
                                        this.mappingRecords[last].Length = (ushort)(this.mappingRecords[current].End - this.mappingRecords[last].Start);
                                        continue;
                                    }
                                    else
                                    {
                                        this.mappingRecords[++last] = this.mappingRecords[current];

                                        continue;
                                    }
                                }
                            }
                        }

                        if (this.mappingRecords[last].Kind == PackageSettings.lockID)
                        {
                            if (this.mappingRecords[current].Kind == PackageSettings.lineID)
                            {
                                this.mappingRecords[++last] = this.mappingRecords[current];

                                continue;
                            }
                        }

                        this.mappingRecords[++last] = this.mappingRecords[current];
                    }
                    else if (this.mappingRecords[last].Kind == PackageSettings.timerList &&
                             this.mappingRecords[current].Kind == PackageSettings.timerList)
                    {
                        // Two single-code records with values that do not continue each other can
                        // become one indexed record whose values are stored in the codepoint list.
                        bool added = this.AddIndexedCodepoint(this.mappingRecords[last].Offset);
                        added = added && this.AddIndexedCodepoint(this.mappingRecords[current].Offset);

                        if (added)
                        {
                            // replace record
                            this.mappingRecords[last].Kind = PackageSettings.lockID;
                            this.mappingRecords[last].Length = (ushort)(this.mappingRecords[current].End - this.mappingRecords[last].Start);
                            // The offset points at the first of the two codepoints just appended,
                            // which is Count - 2.
                            this.mappingRecords[last].Offset = (ushort)(this.indexedCodepoints.Count - 2);
                        }
                        else
                        {
                            this.mappingRecords[++last] = this.mappingRecords[current];
                        }
                    }
                    else
                    {
                        if (this.mappingRecords[last].Kind == PackageSettings.lockID)
                        {
                            if (this.mappingRecords[current].Kind == PackageSettings.timerList)
                            {
                                if (this.mappingRecords[current].End - this.mappingRecords[last].Start <= 16383)
                                {
                                    if (this.AddIndexedCodepoint(this.mappingRecords[current].Offset))
                                    {
                                        this.mappingRecords[last].Length = (ushort)(this.mappingRecords[current].End - this.mappingRecords[last].Start);
                                        continue;
                                    }
                                    else
                                    {
                                        this.mappingRecords[++last] = this.mappingRecords[current];

                                        continue;
                                    }
                                }
                            }
                        }

                        this.mappingRecords[++last] = this.mappingRecords[current];
                    }
                }
                else
                {
                    this.mappingRecords[++last] = this.mappingRecords[current];
                }
            }

            this.mappingRecords.RemoveRange(last + 1, this.mappingRecords.Count - (last + 1));
        }

        /// <summary>
        /// Reads char code from data.
        /// </summary>
        /// <param name="data">Data.</param>
        /// <param name="index">Start index.</param>
        /// <param name="byteCount">Number of used bytes.</param>
        /// <returns>Char code.</returns>
        internal int ReadCode(byte[] data, int index, out int byteCount)
        {
            int code = 0;
            // loop through code ranges
            int offset;
            // At most 4 bytes form a code, and fewer are read near the end of the data. If index
            // equals data.Length, no byte is read.
            int length = Math.Min(data.Length - index, 4);

            // take each byte
            for (int i = 0; i < length; i++)
            {
                // Bytes are accumulated big-endian. For the bytes 0x81 0x40, the code is 129 after
                // one byte and 33088 after two.
                code = (code << 8) + data[i + index];

                for (offset = 0; offset < this.codeRanges.Count; offset++)
                {
                    // check number of bytes
                    if (this.codeRanges[offset].ByteCount == i + 1)
                    {
                        if (code >= this.codeRanges[offset].Low && code <= this.codeRanges[offset].High)
                        {
                            // get code bytes count (1..4)
                            byteCount = i + 1;
                            return code;
                        }
                    }
                }
            }

            // default - fixed 1 byte
            byteCount = 1;
            return 0;
        }

        /// <summary>
        /// Converts code to mapped value.
        /// </summary>
        /// <param name="code">Code.</param>
        /// <returns>Mapped value, or -1 when not found.</returns>
        internal int MapCode(int code)
        {
            int low = 0;
            int high = this.mappingRecords.Count - 1;

            while (low <= high)
            {
                // The binary search assumes the records are sorted by start code and do not
                // overlap, as Optimize leaves them.
                int middle = (low + high) >> 1;

                if (code < this.mappingRecords[middle].Start)
                {
                    high = middle - 1;
                    continue;
                }

                if (code > this.mappingRecords[middle].End)
                {
                    low = middle + 1;
                    continue;
                }

                // For range records, the value is the distance into the range plus the offset. For
                // example, the record { 160, 253, 326 } maps code 165 to 165 - 160 + 326 = 331.
                // For indexed records, the same number is an index into the codepoint list.
                int valueIndex = code - this.mappingRecords[middle].Start + this.mappingRecords[middle].Offset;

                // get value from indexed codepoints
                if (this.mappingRecords[middle].Kind == PackageSettings.lockID)
                {
                    return (int)this.indexedCodepoints[valueIndex];
                }

                if (this.mappingRecords[middle].Kind == PackageSettings.filterLength)
                {
                    // Records of this kind hold several values, which this single-value lookup
                    // cannot return.
                    return -1;
                }

                // get value from range
                return valueIndex;
            }

            // try parent stream
            if (this.parent != null)
            {
                return this.parent.MapCode(code);
            }

            // default
            return -1;
        }

        /// <summary>
        /// Converts code to mapped values.
        /// </summary>
        /// <param name="code">Code.</param>
        /// <param name="values">Mapped values.</param>
        /// <returns>Number of mapped values.</returns>
        internal int MapCodeToValues(int code, int[] values)
        {
            int low = 0;
            int high = this.mappingRecords.Count - 1;

            while (low <= high)
            {
                int middle = (low + high) >> 1;

                if (code < this.mappingRecords[middle].Start)
                {
                    high = middle - 1;
                    continue;
                }

                if (code > this.mappingRecords[middle].End)
                {
                    low = middle + 1;
                    continue;
                }

                int offset = code - this.mappingRecords[middle].Start + this.mappingRecords[middle].Offset;

                // get value from indexed codepoints
                if (this.mappingRecords[middle].Kind == PackageSettings.lockID)
                {
                    values[0] = this.indexedCodepoints[offset];
                    return 1;
                }

                if (this.mappingRecords[middle].Kind == PackageSettings.filterLength)
                {
                    // For multi-value records, the offset points at a count stored in the
                    // codepoint list, followed by that many values. The caller's array must be
                    // long enough to hold them.
                    int length = this.mappingRecords[middle].Offset;

                    for (int i = 0; i < this.indexedCodepoints[length]; i++)
                    {
                        values[i] = this.indexedCodepoints[length + i + 1];
                    }

                    return this.indexedCodepoints[length];
                }

                // get value from range
                values[0] = offset;

                return 1;
            }

            // try parent stream
            if (this.parent != null)
            {
                // As in MapCode, uncovered codes go to the parent stream, and 0 means that
                // no values were mapped.
                return this.parent.MapCodeToValues(code, values);
            }

            // default
            return 0;
        }

        /// <summary>
        /// Returns identity stream for the given code length.
        /// </summary>
        /// <param name="flag">Stream flag.</param>
        /// <param name="codeLength">Number of bytes per code.</param>
        /// <returns>Identity stream.</returns>
        internal static ComponentStream CreateIdentity(bool flag, int codeLength)
        {
            ComponentStream stream = new ComponentStream();

            // set name and flag
            stream.Name = ProcessInvoker.SelectAssistant(1) + (flag ? ProcessInvoker.SelectAssistant(23) : ProcessInvoker.SelectAssistant(20));
            stream.IsHorizontal = flag;

            // set code range
            stream.CodeRanges.Add(new TreeNodeResolver((ushort)codeLength, 0, 65535));

            // get codepoints
            stream.AddMapping(0, 65535, 0);

            // optimize codepoints
            stream.Optimize();

            return stream;
        }

        /// <summary>
        /// Returns predefined stream.
        /// </summary>
        /// <param name="name">Stream name.</param>
        /// <returns>Predefined stream.</returns>
        internal static ComponentStream GetPredefined(string name)
        {
            ComponentStream componentStream = null;

            // Two names resolve to the same map, and two other names both resolve to ViewDrive.
            if (name == ProcessInvoker.SelectAssistant(26) || name == ProcessInvoker.SelectAssistant(51))
            {
                componentStream = ConnectAction();
            }
            else if (name == ProcessInvoker.SelectAssistant(76))
            {
                componentStream = ChangeNode();
            }
            else if (name == ProcessInvoker.SelectAssistant(103))
            {
                componentStream = ConnectPackage();
            }
            else if (name == ProcessInvoker.SelectAssistant(132))
            {
                componentStream = ViewEditor();
            }
            else if (name == ProcessInvoker.SelectAssistant(153))
            {
                componentStream = ViewDrive();
            }
            else if (name == ProcessInvoker.SelectAssistant(182))
            {
                componentStream = ViewDrive();
            }
            else
            {
                // leave if not found
                throw new NotSupportedException();
            }

            return componentStream;
        }

        /// <summary>
        /// Returns predefined stream with two byte code ranges.
        /// </summary>
        /// <returns>Predefined stream.</returns>
        private static ComponentStream ConnectAction()
        {
            ComponentStream stream = new ComponentStream();

            // set name
            stream.Name = ProcessInvoker.SelectAssistant(213);

            // The flag is set to true for this map, unlike in CreateIdentity, where it comes from the
            // caller.
            stream.IsHorizontal = true;

            // add code ranges
            stream.CodeRanges.Add(new TreeNodeResolver(1, 0, 128));
            stream.CodeRanges.Add(new TreeNodeResolver(2, 33088, 40956));
            stream.CodeRanges.Add(new TreeNodeResolver(1, 160, 223));
            stream.CodeRanges.Add(new TreeNodeResolver(2, 57408, 64764));

            // add records
            ushort[,] records =
            {
                { 32, 373, 231 }, { 126, 0, 631 }, { 160, 253, 326 }, { 33088, 249, 633 },
                { 33152, 177, 696 }, { 33208, 29, 741 }, { 33224, 25, 749 }, { 33242, 57, 756 },
                { 33264, 29, 771 }, { 33276, 0, 779 }, { 33359, 37, 780 }, { 33376, 101, 790 },
                { 33409, 101, 816 }, { 33439, 329, 842 }, { 33600, 249, 925 }, { 33664, 89, 988 },
                { 33695, 93, 1011 }, { 33727, 93, 1035 }, { 33856, 129, 1059 }, { 33904, 57, 1092 },
                { 33920, 69, 1107 }, { 33951, 126, 0 }, { 34624, 117, 7555 }, { 34655, 5, 7585 },
                { 34657, 18, 32 }, { 34662, 5, 7592 }, { 34664, 0, 8044 }, { 34665, 5, 7595 },
                { 34667, 0, 8043 }, { 34668, 5, 7598 }, { 34670, 0, 8047 }, { 34671, 25, 7601 },
                { 34686, 0, 8323 }, { 34688, 13, 7608 }, { 34692, 0, 8055 }, { 34693, 41, 7613 },
                { 34704, 10, 37 }, { 34707, 25, 7624 }, { 34714, 0, 768 }, { 34715, 5, 7631 },
                { 34975, 373, 1125 }, { 35136, 249, 1219 }, { 35200, 497, 1282 }, { 35392, 249, 1407 },
                { 35456, 497, 1470 }, { 35648, 249, 1595 }, { 35712, 497, 1658 }, { 35904, 249, 1783 },
                { 35968, 497, 1846 }, { 36160, 249, 1971 }, { 36224, 497, 2034 }, { 36416, 249, 2159 },
                { 36480, 497, 2222 }, { 36672, 249, 2347 }, { 36736, 497, 2410 }, { 36928, 249, 2535 },
                { 36992, 497, 2598 }, { 37184, 249, 2723 }, { 37248, 497, 2786 }, { 37440, 249, 2911 },
                { 37504, 497, 2974 }, { 37696, 249, 3099 }, { 37760, 497, 3162 }, { 37952, 249, 3287 },
                { 38016, 497, 3350 }, { 38208, 249, 3475 }, { 38272, 497, 3538 }, { 38464, 249, 3663 },
                { 38528, 497, 3726 }, { 38720, 249, 3851 }, { 38784, 497, 3914 }, { 38976, 201, 4039 },
                { 39071, 373, 4090 }, { 39232, 249, 4184 }, { 39296, 497, 4247 }, { 39488, 249, 4372 },
                { 39552, 497, 4435 }, { 39744, 249, 4560 }, { 39808, 497, 4623 }, { 40000, 249, 4748 },
                { 40064, 497, 4811 }, { 40256, 249, 4936 }, { 40320, 497, 4999 }, { 40512, 249, 5124 },
                { 40576, 497, 5187 }, { 40768, 249, 5312 }, { 40832, 497, 5375 }, { 57408, 249, 5500 },
                { 57472, 497, 5563 }, { 57664, 249, 5688 }, { 57728, 497, 5751 }, { 57920, 249, 5876 },
                { 57984, 497, 5939 }, { 58176, 249, 6064 }, { 58240, 497, 6127 }, { 58432, 249, 6252 },
                { 58496, 497, 6315 }, { 58688, 249, 6440 }, { 58752, 497, 6503 }, { 58944, 249, 6628 },
                { 59008, 497, 6691 }, { 59200, 249, 6816 }, { 59264, 497, 6879 }, { 59456, 249, 7004 },
                { 59520, 497, 7067 }, { 59712, 249, 7192 }, { 59776, 497, 7255 }, { 59968, 249, 7380 },
                { 60032, 137, 7443 }, { 60067, 5, 8284 }, { 60736, 249, 8359 }, { 60800, 205, 8422 },
                { 60852, 0, 1993 }, { 60853, 285, 8474 }, { 60992, 249, 8546 }, { 61056, 433, 8609 },
                { 61167, 37, 8092 }, { 61177, 0, 751 }, { 61178, 9, 8005 }, { 64064, 37, 8092 },
                { 64074, 37, 7575 }, { 64084, 0, 751 }, { 64085, 9, 8005 }, { 64088, 14, 40 },
                { 64092, 137, 8359 }, { 64128, 317, 8394 }, { 64208, 0, 1993 }, { 64209, 173, 8474 },
                { 64320, 249, 8518 }, { 64384, 497, 8581 }, { 64576, 45, 8706 },
            };

            for (int i = 0, length = records.GetLength(0); i < length; i++)
            {
                // Each packed entry holds the record length in its upper 14 bits and the record
                // kind in its low 2 bits. For example, { 33152, 177, 696 } gives length 177 >> 2 =
                // 44 and kind 177 & 3 = 1, and { 126, 0, 631 } gives length 0 and kind 0.
                stream.MappingRecords.Add(new SymbolContext(records[i, 0], (ushort)((records[i, 1] >> 2) & 0xFFFF),
                            (PackageSettings)(records[i, 1] & 0x03), records[i, 2]));
            }

            // add codepoints
            ushort[] codepoints =
            {
                7479, 7481, 7491, 7495, 7503, 7499, 7507, 7523, 7515, 7531, 7539,
                7480, 7482, 7494, 7498, 7506, 7502, 7514, 7530, 7522, 7538, 7554,
                7511, 7526, 7519, 7534, 7542, 7508, 7527, 7516, 7535, 7545, 8038,
                7588, 8040, 7590, 8042, 762, 761, 769, 7618, 7610, 8055, 768
            };

            // These codepoints are the values that indexed records refer to through their offsets.
            // They must keep this order, because the offsets are positions in this list.
            stream.IndexedCodepoints.AddRange(codepoints);

            return stream;
        }
    }
}
