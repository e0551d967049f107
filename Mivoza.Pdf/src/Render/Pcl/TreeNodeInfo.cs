/*
 * Holds only data fields for a partial class deriving from EditorTable, with no logic of its own.
 * Most fields are static and come in fourteen groups of three: a string-to-int Dictionary, a
 * ushort array and a jagged byte array. Each static field has one copy shared by every instance. A
 * static jagged string array sits among them, and three fields belong to each instance. None has
 * an initializer, so every field is null until assigned.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.Graphics.Fonts;
using Mivoza.Pdf.Graphics.Fonts.TrueType;
using Mivoza.Pdf.Graphics.Images;
using Mivoza.Pdf.Primitives;
using Mivoza.Pdf.Graphics.Colors;
using Mivoza.Pdf.Filters;
namespace Mivoza.Pdf.Render.Pcl
{
	internal partial class TreeNodeInfo:EditorTable
	{
		/// <summary>
		/// Being static, this field and the rest of its group are shared by all TreeNodeInfo
		/// objects, so a value stored through one instance is seen through every other.
		/// </summary>
		private static System.Collections.Generic.Dictionary<string,int> lineCollection;
		private static ushort[] messageAvailable;
		/// <summary>
		/// In a jagged byte array each row is a separate array, and after the outer array is
		/// created every row is null until it is allocated.
		/// </summary>
		private static byte[][] rootLock;
		private static System.Collections.Generic.Dictionary<string,int> windowHeader;
		private static ushort[] rootContainer;
		private static byte[][] messageLength;
		private static System.Collections.Generic.Dictionary<string,int> keywordsInstance;
		private static ushort[] propStoreDisposed;
		private static byte[][] rootGenerator;
		private static System.Collections.Generic.Dictionary<string,int> lineCache;
		private static ushort[] syncObjectToken;
		private static byte[][] generatorHeader;
		/// <summary>
		/// Each inner string array can have a different length and must be allocated on its own
		/// before its elements are used.
		/// </summary>
		private static string[][] lastCaption;
		/// <summary>
		/// Unlike the static fields around it, this field and the next two are stored per object,
		/// so each TreeNodeInfo has its own dictionary and arrays.
		/// </summary>
		private System.Collections.Generic.Dictionary<string,int> nextUrl;
		private byte[][] filterPosition;
		private EncodingRecord[] handlerToken;
		private static System.Collections.Generic.Dictionary<string,int> rootVersion;
		private static ushort[] propStoreLength;
		private static byte[][] rootColor;
		private static System.Collections.Generic.Dictionary<string,int> managerID;
		private static ushort[] versionCache;
		private static byte[][] idAvailable;
		private static System.Collections.Generic.Dictionary<string,int> parentCaption;
		private static ushort[] reasonEnabled;
		private static byte[][] lineHeader;
		private static System.Collections.Generic.Dictionary<string,int> logLength;
		private static ushort[] propStoreHandle;
		private static byte[][] handlerCount;
		private static System.Collections.Generic.Dictionary<string,int> rootManager;
		private static ushort[] variableMap;
		private static byte[][] cancelCount;
		private static System.Collections.Generic.Dictionary<string,int> nextFont;
		private static ushort[] addressHandle;
		private static byte[][] generatorSet;
		private static System.Collections.Generic.Dictionary<string,int> dataAvailable;
		private static ushort[] parentFilter;
		private static byte[][] childNode;
		private static System.Collections.Generic.Dictionary<string,int> messagePosition;
		private static ushort[] idCache;
		private static byte[][] childName;
		private static System.Collections.Generic.Dictionary<string,int> uriEnabled;
		private static ushort[] previousSyncObject;
		private static byte[][] currentNode;
		private static System.Collections.Generic.Dictionary<string,int> containerSet;
		private static ushort[] idSet;
		private static byte[][] propStorePosition;
	}
}
