using System;

namespace Mivoza.Pdf.Render.Pcl
{
	internal class CommandType
	{
		private int flags;
		private double italicAngle;
		private double ascent;
		private double descent;
		private double capHeight;
		private double xHeight;
		private double missingWidth;
		private EditorQueue fontProgram;
		private bool isEmbedded;
		private bool isHorizontal;
		private ComponentStream cMap;
		private ComponentStream unicode;
		private ComponentStream fontType;
		private ushort[] nProject;
		private ushort[] profiles;
		private ushort[] defaultWidthEntry;
		private ushort[] widthRanges;

		internal CommandType()
		{
			// Default triple used for codes not covered by WidthRanges. Its first two values
			// span the entire ushort range.
			this.DefaultWidthEntry = new ushort[3]
			{
				0,
				ushort.MaxValue,
				1000
			};
			// Starts as an empty array rather than null.
			this.RemoveProject = new ushort[0];
			this.IsHorizontal = true;
		}

		internal int Flags
		{
			get
			{
				return this.flags;
			}
			set
			{
				this.flags = value;
			}
		}

		internal double ItalicAngle
		{
			get
			{
				return this.italicAngle;
			}
			set
			{
				this.italicAngle = value;
			}
		}

		internal double Ascent
		{
			get
			{
				return this.ascent;
			}
			set
			{
				this.ascent = value;
			}
		}

		internal double Descent
		{
			get
			{
				return this.descent;
			}
			set
			{
				this.descent = value;
			}
		}

		internal double CapHeight
		{
			get
			{
				return this.capHeight;
			}
			set
			{
				this.capHeight = value;
			}
		}

		internal double XHeight
		{
			get
			{
				return this.xHeight;
			}
			set
			{
				this.xHeight = value;
			}
		}

		internal double MissingWidth
		{
			get
			{
				return this.missingWidth;
			}
			set
			{
				this.missingWidth = value;
			}
		}

		internal EditorQueue FontProgram
		{
			get
			{
				return this.fontProgram;
			}
			set
			{
				this.fontProgram = value;
			}
		}

		internal bool IsEmbedded
		{
			get
			{
				return this.isEmbedded;
			}
			set
			{
				this.isEmbedded = value;
			}
		}

		internal bool IsHorizontal
		{
			get
			{
				return this.isHorizontal;
			}
			set
			{
				this.isHorizontal = value;
			}
		}

		internal ComponentStream CMap
		{
			get
			{
				return this.cMap;
			}
			set
			{
				this.cMap = value;
			}
		}

		internal ComponentStream DeployStore
		{
			get
			{
				return this.unicode;
			}
			set
			{
				this.unicode = value;
			}
		}

		internal ComponentStream ReduceEmulator
		{
			get
			{
				return this.fontType;
			}
			set
			{
				this.fontType = value;
			}
		}

		internal ushort[] DisconnectProject
		{
			get
			{
				return this.nProject;
			}
			set
			{
				this.nProject = value;
			}
		}

		internal ushort[] RemoveProject
		{
			get
			{
				return this.profiles;
			}
			set
			{
				this.profiles = value;
			}
		}

		internal ushort[] DefaultWidthEntry
		{
			get
			{
				return this.defaultWidthEntry;
			}
			set
			{
				this.defaultWidthEntry = value;
			}
		}

		internal ushort[] WidthRanges
		{
			get
			{
				return this.widthRanges;
			}
			set
			{
				this.widthRanges = value;
			}
		}

		/// <summary>
		/// Looks up the three-value entry for a character code and writes it into the first three
		/// slots of destBounds. WidthRanges is read as packed triples whose first two values
		/// bound a code range. The binary search expects the ranges to be sorted and not to
		/// overlap.
		/// </summary>
		internal void GetWidthEntry(int code, double[] destBounds)
		{
			// With no range table, every code gets the DefaultWidthEntry defaults.
			if (this.widthRanges == null)
			{
				Array.Copy(this.defaultWidthEntry, destBounds, 3);
				return;
			}
			bool flag = false;
			int index1 = 0;
			// Index of the last whole triple. Trailing values that do not fill a triple are never
			// searched.
			int index2 = this.widthRanges.Length / 3 - 1;
			while (index1 <= index2)
			{
				// Midpoint of the triple indices. For low 0 and high 4 it gives 2, so the values
				// read start at offset 6.
				int index3 = index1 + index2 >> 1;
				if (code < this.widthRanges[3 * index3])
				{
					index2 = index3 - 1;
				}
				else if (code > this.widthRanges[3 * index3 + 1])
				{
					index1 = index3 + 1;
				}
				else
				{
					// The whole matched triple is copied, including its two range bounds.
					Array.Copy(this.widthRanges, 3 * index3, destBounds, 0, 3);
					flag = true;
					break;
				}
			}
			if (flag)
				return;
			// A code that falls between ranges or outside all of them also gets the defaults.
			Array.Copy(this.defaultWidthEntry, destBounds, 3);
		}
	}
}
