/*
 * Builds vector paths as linked lists of segments, computes their transformed bounding boxes, and
 * decodes image samples into fixed-width pixel records. GraphicPath appends GraphicPathItem nodes
 * and tracks a current point so relative commands can become absolute ones. PathBounds walks such
 * a chain through a matrix to get a device-space rectangle. PixelProvider.Create picks a decoder
 * from the image's colour space. Each decoder seeks the image's shared stream to a computed byte
 * offset before every read, so reads need no particular order, but the stream position is left
 * changed afterwards. GraphicPattern only carries pattern parameters.
 */
using System;
using System.ComponentModel;
using System.Text;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Render.Pcl;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

#pragma warning disable 1591

namespace Mivoza.Pdf.Rendering.Core
{
	/// <summary>
	/// Singly linked chain of segments from start to last. Every append goes through AddItem, which
	/// keeps last and pointCount in step, so code that changes Next links directly leaves both out
	/// of date.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class GraphicPath
	{
		/// <summary>
		/// Pending offset that only the next RelativeMoveTo applies; that call then resets it to
		/// zero. SetOffset is its only other writer.
		/// </summary>
		private double offsetX;
		private double offsetY;
		/// <summary>
		/// End point of the most recent MoveTo, LineTo or CurveTo. InsertMoveTo and ClosePath leave
		/// it unchanged.
		/// </summary>
		private double currentX;
		private double currentY;
		private GraphicPathItem start;
		/// <summary>
		/// Counts coordinates, not points: a move adds 2, a curve adds 6 and a close adds 0.
		/// </summary>
		private int pointCount;
		private GraphicPathItem last;

		/// <summary>
		/// The given item becomes both start and last, so AddItem can link onto it at once. Its
		/// Next chain is not walked, so only its own coordinates are counted.
		/// </summary>
		internal GraphicPath(GraphicPathItem start)
		{
			this.start = start;
			last = start;
			offsetX = offsetY = 0;
			currentX = currentY = 0;
			pointCount = start.Points.Length;
		}

		/// <summary>
		/// Deep copy built item by item. Each copied item gets a cloned coordinate array but no
		/// Next link, so AddItem rebuilds the chain, last and pointCount. The offset and the
		/// current point stay at their zero defaults rather than being copied from the source.
		/// </summary>
		internal GraphicPath(GraphicPath path)
		{
			start = new GraphicPathItem(path.start);
			last = start;
			pointCount = start.Points.Length;
			for (GraphicPathItem item = path.start.Next; item != null; item = item.Next)
			{
				AddItem(new GraphicPathItem(item));
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public GraphicPathItem Start { get { return start; } }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public int PointCount { get { return pointCount; } }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public double[] Points { get { return null; } }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public byte[] Operators { get { return null; } }

		internal GraphicPathItem Last { get { return last; } }

		/// <summary>
		/// Links the item after the current last node and counts its coordinates. The item's own
		/// Next link is kept as it is.
		/// </summary>
		internal void AddItem(GraphicPathItem item)
		{
			last.Next = item;
			last = item;
			pointCount += item.Points.Length;
		}

		/// <summary>
		/// Subtracts two coordinates, which matches a leading move-to such as the one InsertMoveTo
		/// places. The last field is not touched, so this relies on the path having more than one
		/// item.
		/// </summary>
		internal void RemoveFirst()
		{
			start = start.Next;
			pointCount -= 2;
		}

		/// <summary>
		/// Prepends a move-to ahead of the current start without touching last or the current
		/// point. Appends therefore still go to the end of the path.
		/// </summary>
		internal void InsertMoveTo(double x, double y)
		{
			GraphicPathItem item = new GraphicPathItem();
			item.ItemType = 0;
			item.Points = new double[] { x, y };
			item.Next = start;
			start = item;
			pointCount += 2;
		}

		/// <summary>
		/// Type 5 carries an empty coordinate array. PathBounds counts no point pairs for it, and
		/// ToString prints only its operator.
		/// </summary>
		internal void ClosePath()
		{
			GraphicPathItem item = new GraphicPathItem();
			item.ItemType = 5;
			item.Points = new double[0];
			AddItem(item);
		}

		private void GetCurrentPoint(out double x, out double y)
		{
			x = currentX;
			y = currentY;
		}

		internal void SetOffset(double x, double y)
		{
			offsetX = x;
			offsetY = y;
		}

		internal void MoveTo(double x, double y)
		{
			GraphicPathItem item = new GraphicPathItem();
			item.ItemType = 0;
			item.Points = new double[] { x, y };
			AddItem(item);
			currentX = x;
			currentY = y;
		}

		/// <summary>
		/// Example: current point (10,20), offset (5,0) and delta (1,1) give a move to (16,21),
		/// after which the offset is zero. RelativeLineTo and RelativeCurveTo ignore the offset.
		/// </summary>
		internal void RelativeMoveTo(double dx, double dy)
		{
			double x, y;
			GetCurrentPoint(out x, out y);
			MoveTo(offsetX + x + dx, offsetY + y + dy);
			offsetX = offsetY = 0;
		}

		internal void LineTo(double x, double y)
		{
			GraphicPathItem item = new GraphicPathItem();
			item.ItemType = 1;
			item.Points = new double[] { x, y };
			AddItem(item);
			currentX = x;
			currentY = y;
		}

		internal void RelativeLineTo(double dx, double dy)
		{
			double x, y;
			GetCurrentPoint(out x, out y);
			LineTo(x + dx, y + dy);
		}

		internal void CurveTo(double x1, double y1, double x2, double y2, double x3, double y3)
		{
			GraphicPathItem item = new GraphicPathItem();
			item.ItemType = 2;
			item.Points = new double[] { x1, y1, x2, y2, x3, y3 };
			AddItem(item);
			currentX = x3;
			currentY = y3;
		}

		/// <summary>
		/// Each delta is relative to the point before it, not to the start. From (0,0) with deltas
		/// (1,0), (1,0) and (1,0), the control points are (1,0) and (2,0) and the end is (3,0).
		/// </summary>
		internal void RelativeCurveTo(double dx1, double dy1, double dx2, double dy2, double dx3, double dy3)
		{
			double x, y;
			GetCurrentPoint(out x, out y);
			CurveTo(x + dx1, y + dy1, x + dx1 + dx2, y + dy1 + dy2, x + dx1 + dx2 + dx3, y + dy1 + dy2 + dy3);
		}

		/// <summary>
		/// Raises a quadratic curve to a cubic one. Its start point is the end of the last item:
		/// coordinates 0–1 for a move or line, 4–5 for a curve. For any other type, startX and
		/// startY keep their initial value of 0.
		/// </summary>
		internal void QuadraticCurveTo(double controlX, double controlY, double x, double y)
		{
			double startX = 0;
			double startY = 0;
			if (last.ItemType == 0 || last.ItemType == 1)
			{
				startX = last.Points[0];
				startY = last.Points[1];
			}
			else if (last.ItemType == 2)
			{
				startX = last.Points[4];
				startY = last.Points[5];
			}
			// Each cubic control point lies two thirds of the way toward the quadratic control
			// point. Start (0,0), control (3,3) and end (6,0) give controls (2,2) and (4,2).
			double x1 = (startX + controlX * 2) / 3;
			double y1 = (startY + controlY * 2) / 3;
			double x2 = (x + controlX * 2) / 3;
			double y2 = (y + controlY * 2) / 3;
			CurveTo(x1, y1, x2, y2, x, y);
		}

		/// <summary>
		/// Rewrites the coordinates of every item in place. A path shared by reference is therefore
		/// changed for all its holders.
		/// </summary>
		internal void Transform(PdfMatrix matrix)
		{
			for (GraphicPathItem item = start; item != null; item = item.Next)
			{
				item.Transform(matrix);
			}
		}

		/// <summary>
		/// Concatenates each item's text, each one followed by a separator obtained from a numeric
		/// lookup.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			for (GraphicPathItem item = start; item != null; item = item.Next)
			{
				sb.Append(item.ToString() + ProcessInvoker.SelectAssistant(11753));
			}
			return sb.ToString();
		}
	}

	/// <summary>
	/// One path segment. ItemType is the operator code, with 0 move, 1 line, 2 cubic curve and 5
	/// close in the code shown. Points holds flat x,y coordinates.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class GraphicPathItem
	{
		private byte itemType;
		private double[] points;
		private GraphicPathItem next;

		internal GraphicPathItem() { }

		/// <summary>
		/// Copies the type and clones the coordinates so that transforming the copy leaves the
		/// source untouched. Next is left null on purpose.
		/// </summary>
		internal GraphicPathItem(GraphicPathItem item)
		{
			itemType = item.itemType;
			points = (double[])item.Points.Clone();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public byte ItemType { get { return itemType; } set { itemType = value; } }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public double[] Points { get { return points; } set { points = value; } }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public GraphicPathItem Next { get { return next; } set { next = value; } }

		/// <summary>
		/// Applies the affine matrix to each x,y pair in place: x' = M11·x + M21·y + TX and y' =
		/// M12·x + M22·y + TY. With a pure translation of (5,−2), the point (1,1) becomes (6,−1).
		/// </summary>
		internal void Transform(PdfMatrix matrix)
		{
			if (points != null)
			{
				// The bound Length−1 stops at the last complete pair, so an odd trailing value is
				// left untransformed.
				for (int i = 0; i < points.Length - 1; i += 2)
				{
					double x = matrix.M11 * points[i] + matrix.M21 * points[i + 1] + matrix.TX;
					double y = matrix.M12 * points[i] + matrix.M22 * points[i + 1] + matrix.TY;
					points[i] = x;
					points[i + 1] = y;
				}
			}
		}

		/// <summary>
		/// Writes every coordinate using a looked-up format, then one operator character chosen by
		/// indexing the looked-up string with itemType. Type 255 gets no operator character.
		/// </summary>
		public override string ToString()
		{
			string operators = ProcessInvoker.SelectAssistant(14282);
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < points.Length; i++)
			{
				sb.AppendFormat(ProcessInvoker.SelectAssistant(14295), points[i]);
			}
			if (itemType != 255)
			{
				sb.Append(operators[itemType]);
			}
			return sb.ToString();
		}
	}
}
namespace Mivoza.Pdf.Rendering.Core
{
	/// <summary>
	/// Plain holder for pattern parameters. Nothing here reads, validates or combines them.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class GraphicPattern
	{
		private double[] bbox;
		private double[] area;
		private PdfRenderingSurface tile;
		private GraphicShading shading;
		private double xStep;
		private double yStep;
		private PdfMatrix matrix;

		internal GraphicPattern() { }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public double[] Bbox { get { return bbox; } set { bbox = value; } }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public double[] Area { get { return area; } set { area = value; } }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfRenderingSurface Tile { get { return tile; } set { tile = value; } }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public GraphicShading Shading { get { return shading; } set { shading = value; } }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public double XStep { get { return xStep; } set { xStep = value; } }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public double YStep { get { return yStep; } set { yStep = value; } }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfMatrix Matrix { get { return matrix; } set { matrix = value; } }
	}
}
namespace Mivoza.Pdf.Rendering.Core.PixelProviders
{
	/// <summary>
	/// Base class for image decoders. GetPixel and GetPixels write one pixel record, or count
	/// consecutive records of one row, into the caller's buffer starting at offset. Record width
	/// and meaning depend on the subclass.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class PixelProvider
	{
		protected bool isMask;
		protected PdfVisualImage image;

		protected PixelProvider(PdfVisualImage image)
		{
			this.image = image;
			isMask = false;
		}

		internal bool IsMask { get { return isMask; } }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfVisualImage Image { get { return image; } set { image = value; } }

		internal abstract void GetPixel(int x, int y, byte[] buffer, int offset);

		internal abstract void GetPixels(int x, int y, int count, byte[] buffer, int offset);

		/// <summary>
		/// Turns a row-major pixel index into x,y coordinates. For a width of 100, index 250
		/// becomes x=50, y=2.
		/// </summary>
		internal void GetPixelAt(int index, byte[] buffer, int offset)
		{
			int x = index % image.Width;
			int y = index / image.Width;
			GetPixel(x, y, buffer, offset);
		}

		/// <summary>
		/// With no colour space the image is treated as Gray. The isMask flag only changes the
		/// record format of the gray decoder; the other decoders merely store it.
		/// </summary>
		internal static PixelProvider Create(PdfVisualImage image, bool isMask)
		{
			PixelProvider provider = null;
			PdfColorSpaceType type = PdfColorSpaceType.Gray;
			if (image.ColorSpace != null)
			{
				type = image.ColorSpace.Type;
				// An ICC space is decoded as its alternate space. If the alternate is ICC too, the
				// component count picks Gray (1), Rgb (3) or Cmyk (4). Any other count leaves the
				// type as Icc.
				if (type == PdfColorSpaceType.Icc)
				{
					PdfIccColorSpace iccColorSpace = image.ColorSpace as PdfIccColorSpace;
					type = iccColorSpace.AlternateColorSpace.Type;
					if (type == PdfColorSpaceType.Icc)
					{
						switch (iccColorSpace.ColorComponents)
						{
							case 1:
								type = PdfColorSpaceType.Gray;
								break;
							case 3:
								type = PdfColorSpaceType.Rgb;
								break;
							case 4:
								type = PdfColorSpaceType.Cmyk;
								break;
						}
					}
				}
			}

			switch (type)
			{
				case PdfColorSpaceType.Rgb:
				case PdfColorSpaceType.CalRgb:
					provider = new ClientResolver(image);
					break;
				case PdfColorSpaceType.Cmyk:
					provider = new CmykPixelProvider(image);
					break;
				case PdfColorSpaceType.Gray:
				case PdfColorSpaceType.CalGray:
					provider = new GrayPixelProvider(image, isMask);
					break;
				case PdfColorSpaceType.Indexed:
					provider = new IndexedPixelProvider(image);
					break;
				case PdfColorSpaceType.Separation:
					provider = new MenuSet(image);
					break;
				case PdfColorSpaceType.DeviceN:
					provider = new DeviceNPixelProvider(image);
					break;
				case PdfColorSpaceType.Icc:
					break;
				default:
					throw new NotImplementedException(ProcessInvoker.SelectAssistant(14322));
			}
			// Applied after construction so that IsMask reflects the argument for every decoder,
			// including those whose constructors ignore it.
			provider.isMask = isMask;
			return provider;
		}
	}
}
namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// Computes an axis-aligned box around a chain of path items after mapping every point through
	/// a matrix.
	/// </summary>
	internal class PathBounds
	{
		public PathBounds() { }

		/// <summary>
		/// Takes the matrix, line width and miter limit from the graphics state's CTM, LineWidth
		/// and MiterLimit.
		/// </summary>
		internal static double[] GetBounds(Mivoza.Pdf.Rendering.Core.GraphicPathItem item, PdfGraphicsState state, bool includeStroke)
		{
			return GetBounds(item, state.CTM, state.LineWidth, state.MiterLimit, includeStroke);
		}

		internal static double[] GetBounds(Mivoza.Pdf.Rendering.Core.GraphicPathItem item, PdfMatrix matrix, double lineWidth, double miterLimit, bool includeStroke)
		{
			// Layout is [minX, minY, maxX, maxY] in transformed space. For a null item it stays
			// all zero.
			double[] bounds = new double[4];
			PdfPoint point = new PdfPoint();
			// Seeds min and max with the first transformed point so that later comparisons start
			// from a real point.
			if (item != null)
			{
				point.X = item.Points[0];
				point.Y = item.Points[1];
				point = matrix.TransformPoint(point);
				bounds[0] = bounds[2] = point.X;
				bounds[1] = bounds[3] = point.Y;
			}

			while (item != null)
			{
				int pointPairs = 0;
				// Sets how many x,y pairs each type contributes: 1 for types 0–1, 3 for type 2 and
				// 2 for types 3–4. Any other type, such as a close, adds nothing.
				switch (item.ItemType)
				{
					case 0:
					case 1:
						pointPairs = 1;
						break;
					case 2:
						pointPairs = 3;
						break;
					case 3:
					case 4:
						pointPairs = 2;
						break;
				}
				for (int i = 0; i < pointPairs; i++)
				{
					point.X = item.Points[2 * i];
					point.Y = item.Points[2 * i + 1];
					point = matrix.TransformPoint(point);
					bounds = Include(bounds, point);
				}
				item = item.Next;
			}

			// Grows the box on all sides by half of the larger of lineWidth and the sine of half
			// the miter limit. With line width 2 and a smaller sine term, every side moves out by
			// 1.
			if (includeStroke)
			{
				double miter = Math.Sin(miterLimit * 0.5);
				double halfWidth = Math.Max(miter, lineWidth) * 0.5;
				bounds[0] -= halfWidth;
				bounds[1] -= halfWidth;
				bounds[2] += halfWidth;
				bounds[3] += halfWidth;
			}
			return bounds;
		}

		/// <summary>
		/// Widens the same array in place so that it contains the point, and returns it for
		/// convenience.
		/// </summary>
		private static double[] Include(double[] bounds, PdfPoint point)
		{
			if (point.X < bounds[0])
			{
				bounds[0] = point.X;
			}
			if (point.Y < bounds[1])
			{
				bounds[1] = point.Y;
			}
			if (point.X > bounds[2])
			{
				bounds[2] = point.X;
			}
			if (point.Y > bounds[3])
			{
				bounds[3] = point.Y;
			}
			return bounds;
		}
	}
}
namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// Decodes packed gray samples to 8 bits. A normal record is two bytes, gray then alpha 255; a
	/// mask record is the single gray byte.
	/// </summary>
	internal class GrayPixelProvider : Mivoza.Pdf.Rendering.Core.PixelProviders.PixelProvider
	{
		private int rowLength;
		private int position;

		internal GrayPixelProvider(PdfVisualImage image, bool isMask) : base(image)
		{
			// Rows start on byte boundaries, so the row length rounds up. A width of 10 at 1 bit
			// per sample gives (10+7)/8 = 2 bytes per row. Other bit depths leave rowLength at 0.
			switch (image.BitsPerComponent)
			{
				case 1:
					rowLength = (image.Width + 7) / 8;
					break;
				case 2:
					rowLength = (image.Width + 3) / 4;
					break;
				case 4:
					rowLength = (image.Width + 1) / 2;
					break;
				case 8:
					rowLength = image.Width;
					break;
			}
			this.isMask = isMask;
		}

		internal override void GetPixel(int x, int y, byte[] buffer, int offset)
		{
			if (image.BitsPerComponent == 1)
			{
				position = y * rowLength + x / 8;
				image.ImageStream.Position = position;
				image.ImageStream.Read(buffer, offset, 1);
				// Reads the byte holding the sample, then shifts out its bit, most significant
				// first. For x=10, the byte is 1 and the shift is 7−2 = 5. A set bit becomes 255.
				buffer[offset] = (byte)(((buffer[offset] >> (7 - x % 8)) & 1) * 255);
				if (!isMask)
				{
					buffer[offset + 1] = 255;
				}
			}
			else if (image.BitsPerComponent == 2)
			{
				position = y * rowLength + x / 4;
				image.ImageStream.Position = position;
				image.ImageStream.Read(buffer, offset, 1);
				// Two-bit samples are scaled by 85, so 3 maps to 255.
				buffer[offset] = (byte)(((buffer[offset] >> (2 * (3 - x % 4))) & 3) * 85);
				if (!isMask)
				{
					buffer[offset + 1] = 255;
				}
			}
			else if (image.BitsPerComponent == 4)
			{
				position = y * rowLength + x / 2;
				image.ImageStream.Position = position;
				image.ImageStream.Read(buffer, offset, 1);
				buffer[offset] = (byte)((buffer[offset] >> (4 * (1 - x % 2))) & 15);
				// Adding the nibble shifted left by 4 multiplies it by 17, so 15 becomes 255 and 8
				// becomes 136.
				buffer[offset] = (byte)(buffer[offset] + (buffer[offset] << 4));
				if (!isMask)
				{
					buffer[offset + 1] = 255;
				}
			}
			else if (image.BitsPerComponent == 8)
			{
				position = y * rowLength + x;
				image.ImageStream.Position = position;
				image.ImageStream.Read(buffer, offset, 1);
				if (!isMask)
				{
					buffer[offset + 1] = 255;
				}
			}
		}

		/// <summary>
		/// Writes count records with the same layout as GetPixel, 2 bytes each or 1 byte for masks,
		/// after one bulk read that starts at the byte holding x.
		/// </summary>
		internal override void GetPixels(int x, int y, int count, byte[] buffer, int offset)
		{
			if (image.BitsPerComponent == 1)
			{
				int length = (count + 7) / 8 + 1;
				byte[] data = new byte[length];
				position = y * rowLength + x / 8;
				image.ImageStream.Position = position;
				image.ImageStream.Read(data, 0, length);
				int index = 0;
				if (!isMask)
				{
					for (int i = 0; i < count; i++)
					{
						buffer[offset + 2 * i] = (byte)(((data[index] >> (7 - x % 8)) & 1) * 255);
						buffer[offset + 2 * i + 1] = 255;
						x++;
						// Moves to the next data byte each time x crosses a multiple of 8.
						if (x % 8 == 0 && x != 0)
						{
							index++;
						}
					}
				}
				else
				{
					for (int i = 0; i < count; i++)
					{
						buffer[offset + i] = (byte)(((data[index] >> (7 - x % 8)) & 1) * 255);
						x++;
						if (x % 8 == 0 && x != 0)
						{
							index++;
						}
					}
				}
			}
			else if (image.BitsPerComponent == 2)
			{
				// Bytes needed for count samples that start at sub-byte position x%4. With x=3 and
				// count=2, (3+2+3)/4 = 2 bytes cover samples 3 and 4.
				int length = (x % 4 + count + 3) / 4;
				byte[] data = new byte[length];
				position = y * rowLength + x / 4;
				image.ImageStream.Position = position;
				image.ImageStream.Read(data, 0, length);
				if (!isMask)
				{
					for (int i = 0; i < count; i++)
					{
						buffer[offset + 2 * i] = (byte)(((data[(x % 4 + i) / 4] >> (2 * (3 - (x % 4 + i) % 4))) & 3) * 85);
						buffer[offset + 2 * i + 1] = 255;
					}
				}
				else
				{
					for (int i = 0; i < count; i++)
					{
						buffer[offset + i] = (byte)(((data[(x % 4 + i) / 4] >> (2 * (3 - (x % 4 + i) % 4))) & 3) * 85);
					}
				}
			}
			else if (image.BitsPerComponent == 4)
			{
				int length = (x % 2 + count + 1) / 2;
				byte[] data = new byte[length];
				position = y * rowLength + x / 2;
				image.ImageStream.Position = position;
				image.ImageStream.Read(data, 0, length);
				if (!isMask)
				{
					for (int i = 0; i < count; i++)
					{
						buffer[offset + 2 * i] = (byte)((data[(x % 2 + i) / 2] >> (4 * (1 - (x % 2 + i) % 2))) & 15);
						buffer[offset + 2 * i] = (byte)(buffer[offset + 2 * i] + (buffer[offset + 2 * i] << 4));
						buffer[offset + 2 * i + 1] = 255;
					}
				}
				else
				{
					for (int i = 0; i < count; i++)
					{
						buffer[offset + i] = (byte)((data[(x % 2 + i) / 2] >> (4 * (1 - (x % 2 + i) % 2))) & 15);
						buffer[offset + i] = (byte)(buffer[offset + i] + (buffer[offset + i] << 4));
					}
				}
			}
			else if (image.BitsPerComponent == 8)
			{
				byte[] data = new byte[count];
				position = y * rowLength + x;
				image.ImageStream.Position = position;
				image.ImageStream.Read(data, 0, count);
				if (!isMask)
				{
					for (int i = 0; i < count; i++)
					{
						buffer[offset + 2 * i] = data[i];
						buffer[offset + 2 * i + 1] = 255;
					}
				}
				else
				{
					for (int i = 0; i < count; i++)
					{
						buffer[offset + i] = data[i];
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns raw palette indexes without scaling, so a 1-bit sample is 0 or 1. Every record is
	/// two bytes, the index then alpha 255. The palette lookup is left to the caller.
	/// </summary>
	internal class IndexedPixelProvider : Mivoza.Pdf.Rendering.Core.PixelProviders.PixelProvider
	{
		private int rowLength;
		private int position;

		internal IndexedPixelProvider(PdfVisualImage image) : base(image)
		{
			switch (image.BitsPerComponent)
			{
				case 1:
					rowLength = (image.Width + 7) / 8;
					break;
				case 2:
					rowLength = (image.Width + 3) / 4;
					break;
				case 4:
					rowLength = (image.Width + 1) / 2;
					break;
				case 8:
					rowLength = image.Width;
					break;
			}
		}

		internal override void GetPixel(int x, int y, byte[] buffer, int offset)
		{
			if (image.BitsPerComponent == 1)
			{
				position = y * rowLength + x / 8;
				image.ImageStream.Position = position;
				image.ImageStream.Read(buffer, offset, 1);
				buffer[offset] = (byte)((buffer[offset] >> (7 - x % 8)) & 1);
				buffer[offset + 1] = 255;
			}
			else if (image.BitsPerComponent == 2)
			{
				position = y * rowLength + x / 4;
				image.ImageStream.Position = position;
				image.ImageStream.Read(buffer, offset, 1);
				buffer[offset] = (byte)((buffer[offset] >> (2 * (3 - x % 4))) & 3);
				buffer[offset + 1] = 255;
			}
			else if (image.BitsPerComponent == 4)
			{
				position = y * rowLength + x / 2;
				image.ImageStream.Position = position;
				image.ImageStream.Read(buffer, offset, 1);
				buffer[offset] = (byte)((buffer[offset] >> (4 * (1 - x % 2))) & 15);
				buffer[offset + 1] = 255;
			}
			else if (image.BitsPerComponent == 8)
			{
				position = y * rowLength + x;
				image.ImageStream.Position = position;
				image.ImageStream.Read(buffer, offset, 1);
				buffer[offset + 1] = 255;
			}
		}

		internal override void GetPixels(int x, int y, int count, byte[] buffer, int offset)
		{
			if (image.BitsPerComponent == 1)
			{
				// With x=5 and count=4, (5+4+7)/8 = 2 bytes. Sample i is found in byte (5+i)/8 at
				// bit (5+i)%8, counted from the most significant bit.
				int length = (x % 8 + count + 7) / 8;
				byte[] data = new byte[length];
				position = y * rowLength + x / 8;
				image.ImageStream.Position = position;
				image.ImageStream.Read(data, 0, length);
				for (int i = 0; i < count; i++)
				{
					buffer[offset + 2 * i] = (byte)((data[(x % 8 + i) / 8] >> (7 - (x % 8 + i) % 8)) & 1);
					buffer[offset + 2 * i + 1] = 255;
				}
			}
			else if (image.BitsPerComponent == 4)
			{
				int length = (x % 2 + count + 1) / 2;
				byte[] data = new byte[length];
				position = y * rowLength + x / 2;
				image.ImageStream.Position = position;
				image.ImageStream.Read(data, 0, length);
				for (int i = 0; i < count; i++)
				{
					buffer[offset + 2 * i] = (byte)((data[(x % 2 + i) / 2] >> (4 * (1 - (x % 2 + i) % 2))) & 15);
					buffer[offset + 2 * i + 1] = 255;
				}
			}
			else if (image.BitsPerComponent == 2)
			{
				int length = (x % 4 + count + 3) / 4;
				byte[] data = new byte[length];
				position = y * rowLength + x / 4;
				image.ImageStream.Position = position;
				image.ImageStream.Read(data, 0, length);
				for (int i = 0; i < count; i++)
				{
					buffer[offset + 2 * i] = (byte)((data[(x % 4 + i) / 4] >> (2 * (3 - (x % 4 + i) % 4))) & 3);
					buffer[offset + 2 * i + 1] = 255;
				}
			}
			else if (image.BitsPerComponent == 8)
			{
				byte[] data = new byte[count];
				position = y * rowLength + x;
				image.ImageStream.Position = position;
				image.ImageStream.Read(data, 0, count);
				for (int i = 0; i < count; i++)
				{
					buffer[offset + 2 * i] = data[i];
					buffer[offset + 2 * i + 1] = 255;
				}
			}
		}
	}

	/// <summary>
	/// Reads four bytes per pixel at (y·Width + x)·4 and appends alpha 255, making five-byte
	/// records. Rows are assumed to be unpadded.
	/// </summary>
	internal class CmykPixelProvider : Mivoza.Pdf.Rendering.Core.PixelProviders.PixelProvider
	{
		internal CmykPixelProvider(PdfVisualImage image) : base(image) { }

		internal override void GetPixel(int x, int y, byte[] buffer, int offset)
		{
			int position = (y * image.Width + x) * 4;
			image.ImageStream.Position = position;
			image.ImageStream.Read(buffer, offset, 4);
			buffer[offset + 4] = 255;
		}

		internal override void GetPixels(int x, int y, int count, byte[] buffer, int offset)
		{
			// Seeks before each pixel, so the stream is repositioned count times rather than read
			// in one block.
			for (int i = 0; i < count; i++)
			{
				int position = (y * image.Width + x) * 4;
				image.ImageStream.Position = position;
				image.ImageStream.Read(buffer, offset + 5 * i, 4);
				buffer[offset + 5 * i + 4] = 255;
				x++;
			}
		}
	}

	/// <summary>
	/// Normalises each byte component to 0–1 and lets the colour space convert it to RGB. Alpha 255
	/// is written at the fourth byte, making four-byte records.
	/// </summary>
	internal class DeviceNPixelProvider : Mivoza.Pdf.Rendering.Core.PixelProviders.PixelProvider
	{
		/// <summary>
		/// A single array reused by every call on this instance, sized to the colour space's
		/// component count.
		/// </summary>
		private double[] components;
		private int componentCount;

		internal DeviceNPixelProvider(PdfVisualImage image) : base(image)
		{
			componentCount = image.ColorSpace.ColorComponentCount;
			components = new double[componentCount];
		}

		internal override void GetPixel(int x, int y, byte[] buffer, int offset)
		{
			byte[] data = new byte[componentCount];
			int position = (y * image.Width + x) * componentCount;
			image.ImageStream.Position = position;
			image.ImageStream.Read(data, 0, data.Length);
			for (int i = 0; i < data.Length; i++)
			{
				components[i] = data[i] / 255d;
			}
			// ConvertToRgb fills the first bytes of the record, and alpha then goes at offset+3.
			image.ColorSpace.ConvertToRgb(components, 0, buffer, offset);
			buffer[offset + 3] = 255;
		}

		internal override void GetPixels(int x, int y, int count, byte[] buffer, int offset)
		{
			// Reads all count·componentCount bytes in one call, starting at the first pixel's
			// offset, and converts them pixel by pixel.
			byte[] data = new byte[count * componentCount];
			image.ImageStream.Position = (y * image.Width + x) * componentCount;
			image.ImageStream.Read(data, 0, data.Length);
			int j = 0;
			for (int i = 0; i < count; i++)
			{
				for (j = 0; j < componentCount; j++)
				{
					components[j] = data[i * componentCount + j] / 255d;
				}
				image.ColorSpace.ConvertToRgb(components, 0, buffer, offset + 4 * i);
				buffer[offset + 4 * i + 3] = 255;
			}
		}
	}
}
#pragma warning restore 1591
