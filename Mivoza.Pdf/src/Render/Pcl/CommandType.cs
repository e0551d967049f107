using System;

namespace Mivoza.Pdf.Render.Pcl
{
	internal class CommandType
	{
		private int lBorder;
		private double scale;
		private double scaleFactor;
		private double fontDescent;
		private double fontHeight;
		private double asianScale;
		private double thickness;
		private EditorQueue ordered;
		private bool allowUri;
		private bool picture;
		private ComponentStream fontValue;
		private ComponentStream unicode;
		private ComponentStream fontType;
		private ushort[] nProject;
		private ushort[] profiles;
		private ushort[] maxEnumerals;
		private ushort[] ubound;

		internal CommandType()
		{
			// Default triple used for codes not covered by CheckSelection. Its first two values
			// span the entire ushort range.
			this.EditBitmap = new ushort[3]
			{
				0,
				ushort.MaxValue,
				1000
			};
			// Starts as an empty array rather than null.
			this.RemoveProject = new ushort[0];
			this.CloseConnection = true;
		}

		internal int ConnectProject
		{
			get
			{
				return this.lBorder;
			}
			set
			{
				this.lBorder = value;
			}
		}

		internal double SplitToolbar
		{
			get
			{
				return this.scale;
			}
			set
			{
				this.scale = value;
			}
		}

		internal double ReplaceFile
		{
			get
			{
				return this.scaleFactor;
			}
			set
			{
				this.scaleFactor = value;
			}
		}

		internal double ViewActivator
		{
			get
			{
				return this.fontDescent;
			}
			set
			{
				this.fontDescent = value;
			}
		}

		internal double ConnectAction
		{
			get
			{
				return this.fontHeight;
			}
			set
			{
				this.fontHeight = value;
			}
		}

		internal double ChangeNode
		{
			get
			{
				return this.asianScale;
			}
			set
			{
				this.asianScale = value;
			}
		}

		internal double ConnectPackage
		{
			get
			{
				return this.thickness;
			}
			set
			{
				this.thickness = value;
			}
		}

		internal EditorQueue ViewEditor
		{
			get
			{
				return this.ordered;
			}
			set
			{
				this.ordered = value;
			}
		}

		internal bool ViewDrive
		{
			get
			{
				return this.allowUri;
			}
			set
			{
				this.allowUri = value;
			}
		}

		internal bool CloseConnection
		{
			get
			{
				return this.picture;
			}
			set
			{
				this.picture = value;
			}
		}

		internal ComponentStream FreeView
		{
			get
			{
				return this.fontValue;
			}
			set
			{
				this.fontValue = value;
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

		internal ushort[] EditBitmap
		{
			get
			{
				return this.maxEnumerals;
			}
			set
			{
				this.maxEnumerals = value;
			}
		}

		internal ushort[] CheckSelection
		{
			get
			{
				return this.ubound;
			}
			set
			{
				this.ubound = value;
			}
		}

		/// <summary>
		/// Looks up the three-value entry for a character code and writes it into the first three
		/// slots of destBounds. CheckSelection is read as packed triples whose first two values
		/// bound a code range. The binary search expects the ranges to be sorted and not to
		/// overlap.
		/// </summary>
		internal void ExitEditor(int code, double[] destBounds)
		{
			// With no range table, every code gets the EditBitmap defaults.
			if (this.ubound == null)
			{
				Array.Copy(this.maxEnumerals, destBounds, 3);
				return;
			}
			bool flag = false;
			int index1 = 0;
			// Index of the last whole triple. Trailing values that do not fill a triple are never
			// searched.
			int index2 = this.ubound.Length / 3 - 1;
			while (index1 <= index2)
			{
				// Midpoint of the triple indices. For low 0 and high 4 it gives 2, so the values
				// read start at offset 6.
				int index3 = index1 + index2 >> 1;
				if (code < this.ubound[3 * index3])
				{
					index2 = index3 - 1;
				}
				else if (code > this.ubound[3 * index3 + 1])
				{
					index1 = index3 + 1;
				}
				else
				{
					// The whole matched triple is copied, including its two range bounds.
					Array.Copy(this.ubound, 3 * index3, destBounds, 0, 3);
					flag = true;
					break;
				}
			}
			if (flag)
				return;
			// A code that falls between ranges or outside all of them also gets the defaults.
			Array.Copy(this.maxEnumerals, destBounds, 3);
		}
	}
}
