/*
 * Resamples a pixel surface into a new surface that covers a scaled and possibly mirrored
 * rectangle, using weighted-tap filters built by Aspect. SearchAction takes the placement from a
 * matrix that is either axis-aligned or has its axes swapped, or else falls back to a plain
 * width-by-height size, and passes it to SelectAssistant. SelectAssistant rounds the rectangle
 * outward to whole pixels and builds a filter for each axis that has more than one source pixel.
 * It then takes one of four paths: single-pixel fill, horizontal only, vertical only, or two
 * passes. In the two-pass path each source row is filtered horizontally into a ring buffer of
 * integer sums, and WriteFilteredRow blends the buffered rows vertically into each output row.
 */
using System;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering;
using Mivoza.Pdf.Rendering.RenderingSurfaces;
namespace Mivoza.Pdf.Render.Pcl
{
	internal class DatabaseTree
	{
		public DatabaseTree()
		{
		}
		/// <summary>
		/// Returns null when no branch applies, or when the width and height fallback is not
		/// positive.
		/// </summary>
		internal static PdfRenderingSurface SearchAction(PdfRenderingSurface source, PdfMatrix matrix, int x, int y, int width, int height, bool quality)
		{
			PdfRenderingSurface scaled = null;
			// The first case needs M12 and M21 to be zero with both diagonal terms nonzero, so the
			// matrix only scales and translates.
			if (matrix.M11 != 0.0) 
			{
				if (matrix.M12 == 0.0 && matrix.M21 == 0.0 && matrix.M22 != 0.0)
				{
					scaled = SelectAssistant(source, matrix.TX, matrix.TY, matrix.M11, matrix.M22, quality);
					if (scaled == null)
					{
						return null;
					}
					// Replaces the matrix's scale and translation with the size and position of
					// the produced surface.
					matrix.M11 = scaled.Width;
					matrix.M22 = scaled.Height;
					matrix.TX = scaled.X;
					matrix.TY = scaled.Y;
					return scaled;
				}
			}
			else if (matrix.M12 != 0.0)
			{
				// The second case has zero diagonal terms, so the axes are swapped: TY and M12
				// drive the horizontal extent and TX and M21 the vertical one, and they are
				// written back in the same swapped order.
				if (matrix.M21 != 0.0)
				{
					if (matrix.M22 == 0.0)
					{
						scaled = SelectAssistant(source, matrix.TY, matrix.TX, matrix.M12, matrix.M21, quality);
						if (scaled == null)
						{
							return null;
						}
						matrix.M12 = scaled.Width;
						matrix.M21 = scaled.Height;
						matrix.TY = scaled.X;
						matrix.TX = scaled.Y;
						return scaled;
					}
				}
			}
			// Reached for a non-zero M11 that is not axis-aligned, for any other non-matching
			// matrix, and for the case where both M11 and M12 are zero; the image is then scaled
			// to width by height at the origin.
			if (width > 0 && height > 0)
			{
				scaled = SelectAssistant(source, 0.0, 0.0, (double)width, (double)height, quality);
				return scaled;
			}
			return scaled;
		}
		/// <summary>
		/// A negative width or height mirrors that axis. Returns null if a filter can't be built,
		/// and otherwise a surface created from source at the rounded integer box.
		/// </summary>
		internal static PdfRenderingSurface SelectAssistant(PdfRenderingSurface source, double x, double y, double width, double height, bool quality)
		{
			WindowTable window = WindowTable.CopyAddin;
			Aspect verticalFilter = null;
			Aspect horizontalFilter = null;
			PdfRenderingSurface target = null;
			int[] rowBuffer = null;
			bool flipX = width < 0.0;
			if (flipX)
			{
				width = -width;
			}
			int left;
			int targetWidth;
			int targetHeight;
			// Mirrored x: the rectangle spans x minus width to x. For example, x 10.2 and width -3
			// give left 7, right 11, targetWidth 4 and a fractional offset of 0.8 measured from
			// the right edge.
			if (flipX)
			{
				left = (int)System.Math.Floor(x - width);
				double right = System.Math.Ceiling(x);
				targetWidth = (int)right;
				x = right - x;
				targetWidth = targetWidth - left;
			}
			else
			{
				// Unmirrored x: x 2.3 and width 4.5 give left 2, a fractional offset of 0.3 and
				// targetWidth ceil(4.8) = 5.
				left = (int)System.Math.Floor(x);
				x -= (double)left;
				targetWidth = (int)System.Math.Ceiling(x + width);
			}
			bool flipY = height < 0.0;
			if (flipY)
			{
				height = -height;
			}
			int top;
			// Mirrored y: y 5.5 and height -2 give top 3 and targetHeight 6 - 3 = 3.
			if (flipY)
			{
				top = (int)System.Math.Floor(y - height);
				targetHeight = (int)System.Math.Ceiling(y) - top;
			}
			else
			{
				// Unmirrored y: y is moved to the far edge, so y 1.4 and height 2.2 give top 1, y
				// 3.6 and targetHeight 4 - 1 = 3.
				top = (int)System.Math.Floor(y);
				y += height;
				targetHeight = (int)System.Math.Ceiling(y) - top;
			}
			// In both y cases the fractional offset is the distance from the rounded-up edge,
			// which is 0.4 in the unmirrored example above.
			y = System.Math.Ceiling(y) - y;
			// A source that is one pixel wide needs no horizontal filter, because its single
			// column is copied across the output instead.
			if (source.Width == 1)
			{
				horizontalFilter = null;
			}
			else
			{
				horizontalFilter = Aspect.ConnectProject(source.Width, x, width, window, 0, targetWidth, source.ChannelCount, flipX);
				if (horizontalFilter == null)
				{
					return null;
				}
			}
			if (source.Height == 1)
			{
				verticalFilter = null;
			}
			else
			{
				verticalFilter = Aspect.ConnectProject(source.Height, y, height, window, 1, targetHeight, source.ChannelCount, flipY);
				if (verticalFilter == null)
				{
					return null;
				}
			}
			target = source.CreateCompatibleSurface(left, top, targetWidth, targetHeight);
			// With neither filter set, the source is a single pixel. With only one filter set, the
			// other axis has a single pixel and is filled by copying.
			if (verticalFilter == null)
			{
				if (horizontalFilter == null)
				{
					FillWithFirstPixel(target, source, targetWidth, targetHeight);
				}
				else
				{
					ScaleHorizontally(target, source, horizontalFilter, source.Width, targetHeight);
				}
			}
			else if (horizontalFilter == null)
			{
				ScaleVertically(target, source, verticalFilter, source.Height, targetWidth, flipY);
			}
			else
			{
				BitmapSettings filterRow = null;
				// Each buffered row holds one unshifted integer sum per output column and channel.
				// The buffer keeps ReduceStub rows and is reused as a ring.
				int rowLength = horizontalFilter.ShowStream * source.ChannelCount;
				int bufferRows = verticalFilter.ReduceStub;
				// Guards the int product rowLength * bufferRows against overflow. If the check
				// fails, no rows are filtered into target.
				if (rowLength > 0 && bufferRows < 2147483647 / rowLength)
				{
					rowBuffer = new int[rowLength * bufferRows];
					// Picks a row filter with unrolled loops for 1, 2 or 4 channels. Any other
					// channel count uses the general per-channel loop.
					if (source.ChannelCount == 1)
					{
						filterRow = new BitmapSettings(FilterRow1);
					}
					else if (source.ChannelCount == 2)
					{
						filterRow = new BitmapSettings(FilterRow2);
					}
					else if (source.ChannelCount == 4)
					{
						filterRow = new BitmapSettings(FilterRow4);
					}
					else
					{
						filterRow = new BitmapSettings(FilterRow);
					}
					int sourceRow = 0;
					for (int outputRow = 0; outputRow < verticalFilter.ShowStream; outputRow++)
					{
						// AttachView[outputRow] is the offset of this row's entry: the first
						// source row, the number of rows, and then the weights that
						// WriteFilteredRow reads.
						int index = verticalFilter.AttachView[outputRow];
						int firstRow = verticalFilter.AttachView[index++];
						int rowCount = verticalFilter.AttachView[index++];
						// Source rows are filtered on demand, and each only once. A row is stored
						// in slot sourceRow % bufferRows, so with 4 slots, row 5 goes into slot 1.
						while (sourceRow < firstRow + rowCount)
						{
							// A mirrored y axis reads source rows from the bottom up. The row
							// start is a pixel index, row times source.Width.
							filterRow(rowBuffer, rowLength * (sourceRow % bufferRows), source, (flipY ? (source.Height - 1 - sourceRow) : sourceRow) * source.Width, horizontalFilter);
							sourceRow++;
						}
						WriteFilteredRow(target, outputRow * target.Width, rowBuffer, verticalFilter, rowLength, outputRow, quality);
					}
				}
			}
			return target;
		}
		/// <summary>
		/// Copies the source's pixel (0, 0) into every pixel of the width by height target.
		/// </summary>
		private static void FillWithFirstPixel(PdfRenderingSurface target, PdfRenderingSurface source, int width, int height)
		{
			byte[] pixel = new byte[source.ChannelCount];
			source.GetPixel(0, 0, pixel, 0);
			for (int row = 0; row < height; row++)
			{
				for (int column = 0; column < width; column++)
				{
					target.SetPixel(column, row, pixel, 0);
				}
			}
		}
		/// <summary>
		/// Used when the source is a single row. It filters that row into target row 0 and then
		/// copies row 0 into every other row.
		/// </summary>
		private static void ScaleHorizontally(PdfRenderingSurface target, PdfRenderingSurface source, Aspect filter, int sourceWidth, int targetHeight)
		{
			int[] weights = filter.AttachView;
			int index = filter.AttachView[0];
			// Holds one sum per channel, so the component count must not exceed 32.
			int[] sums = new int[32];
			int components = filter.ConnectSelection;
			byte[] pixel = new byte[components];
			int position = 0;
			// When TestNetwork is set, outputs are written from the last column backward, which
			// mirrors the row.
			if (filter.TestNetwork)
			{
				position += filter.ShowStream - 1;
				for (int i = filter.ShowStream; i > 0; i--)
				{
					int sourceIndex = weights[index++];
					int count = weights[index++];
					int channel = 0;
					while (channel < components)
					{
						sums[channel] = 0;
						channel++;
					}
					while (count-- > 0)
					{
						source.GetNthPixel(sourceIndex, pixel, 0);
						for (channel = 0; channel < components; channel++)
						{
							sums[channel] += (int)pixel[channel] * weights[index];
						}
						sourceIndex++;
						index++;
					}
					for (channel = 0; channel < components; channel++)
					{
						// Weights here are scaled by 256, so (sum + 128) >> 8 rounds to the
						// nearest value; the result is then clamped to 0..255.
						int value = sums[channel] + 128 >> 8;
						if (value < 0)
						{
							value = 0;
						}
						else if (value > 255)
						{
							value = 255;
						}
						pixel[channel] = (byte)value;
					}
					target.SetNthPixel(position, pixel, 0);
					position--;
				}
			}
			else
			{
				for (int i = filter.ShowStream; i > 0; i--)
				{
					int sourceIndex = weights[index++];
					int count = weights[index++];
					int channel = 0;
					while (channel < components)
					{
						sums[channel] = 0;
						channel++;
					}
					while (count-- > 0)
					{
						source.GetNthPixel(sourceIndex, pixel, 0);
						for (channel = 0; channel < components; channel++)
						{
							sums[channel] += (int)pixel[channel] * weights[index];
						}
						sourceIndex++;
						index++;
					}
					for (channel = 0; channel < components; channel++)
					{
						int value = sums[channel] + 128 >> 8;
						if (value < 0)
						{
							value = 0;
						}
						else if (value > 255)
						{
							value = 255;
						}
						pixel[channel] = (byte)value;
					}
					target.SetNthPixel(position, pixel, 0);
					position++;
				}
			}
			byte[] firstRow = new byte[target.Width * target.ChannelCount];
			target.GetSpan(0, 0, target.Width, firstRow, 0);
			// With targetHeight 3, the loop writes rows 2 and 1 and stops before overwriting row
			// 0.
			while ((targetHeight--) > 1)
			{
				target.SetSpan(0, targetHeight, target.Width, firstRow, 0);
			}
		}
		/// <summary>
		/// Used when the source is a single column, so a pixel index is also a row index. Each
		/// filtered value fills one whole target row.
		/// </summary>
		private static void ScaleVertically(PdfRenderingSurface target, PdfRenderingSurface source, Aspect filter, int sourceHeight, int targetWidth, bool flip)
		{
			int[] weights = filter.AttachView;
			int index = filter.AttachView[0];
			int[] sums = new int[32];
			int components = source.ChannelCount;
			byte[] pixel = new byte[components];
			int position = 0;
			if (flip)
			{
				// Both values are decremented. When mirrored, a tap index i reads source row
				// (sourceHeight - 1) - i, and the taps walk upward.
				sourceHeight--;
				targetWidth--;
				for (int i = filter.ShowStream; i > 0; i--)
				{
					int sourceIndex = weights[index++];
					int count = weights[index++];
					sourceIndex = sourceHeight - sourceIndex;
					int channel = 0;
					while (channel < components)
					{
						sums[channel] = 0;
						channel++;
					}
					while (count-- > 0)
					{
						source.GetNthPixel(sourceIndex, pixel, 0);
						for (channel = 0; channel < components; channel++)
						{
							sums[channel] += (int)pixel[channel] * weights[index];
						}
						sourceIndex--;
						index++;
					}
					for (channel = 0; channel < components; channel++)
					{
						int value = sums[channel] + 128 >> 8;
						if (value < 0)
						{
							value = 0;
						}
						else if (value > 255)
						{
							value = 255;
						}
						pixel[channel] = (byte)value;
					}
					target.SetNthPixel(position, pixel, 0);
					position++;
					// Copies the pixel just written into the next targetWidth - 1 positions. For
					// width 3, it writes at 0, copies to 1 and 2, and leaves position at the next
					// row's start.
					channel = targetWidth;
					while (channel > 0)
					{
						target.GetNthPixel(position - 1, pixel, 0);
						target.SetNthPixel(position, pixel, 0);
						position++;
						channel--;
					}
				}
				return;
			}
			targetWidth--;
			for (int i = filter.ShowStream; i > 0; i--)
			{
				int sourceIndex = weights[index++];
				int count = weights[index++];
				int channel = 0;
				while (channel < components)
				{
					sums[channel] = 0;
					channel++;
				}
				while (count-- > 0)
				{
					source.GetNthPixel(sourceIndex, pixel, 0);
					for (channel = 0; channel < components; channel++)
					{
						sums[channel] += (int)pixel[channel] * weights[index];
					}
					sourceIndex++;
					index++;
				}
				for (channel = 0; channel < components; channel++)
				{
					int value = sums[channel] + 128 >> 8;
					if (value < 0)
					{
						value = 0;
					}
					else if (value > 255)
					{
						value = 255;
					}
					pixel[channel] = (byte)value;
				}
				target.SetNthPixel(position, pixel, 0);
				position++;
				channel = targetWidth;
				while (channel > 0)
				{
					target.GetNthPixel(position - 1, pixel, 0);
					target.SetNthPixel(position, pixel, 0);
					position++;
					channel--;
				}
			}
		}
		/// <summary>
		/// Writes the unshifted weighted sums for one source row into sums, starting at offset.
		/// Each output column gets one int per channel; the caller shifts them later.
		/// </summary>
		private static void FilterRow(int[] sums, int offset, PdfRenderingSurface source, int rowStart, Aspect filter)
		{
			int[] weights = filter.AttachView;
			int index = filter.AttachView[0];
			int components = filter.ConnectSelection;
			byte[] pixel = new byte[components];
			// Mirrored: starts at the last column's slot and steps back one pixel's worth of ints
			// after each output.
			if (filter.TestNetwork)
			{
				offset += (filter.ShowStream - 1) * components;
				for (int i = filter.ShowStream; i > 0; i--)
				{
					int sourceIndex = weights[index++];
					int count = weights[index++];
					int channel;
					for (int c = 0; c < components; c++)
					{
						// The slot is reused from earlier rows, so it is zeroed before the taps
						// are added into it.
						sums[offset + c] = 0;
					}
					while (count-- > 0)
					{
						source.GetNthPixel(rowStart + sourceIndex, pixel, 0);
						channel = components;
						while (channel > 0)
						{
							sums[offset++] += (int)pixel[components - channel] * weights[index];
							channel--;
						}
						sourceIndex++;
						// The channel loop moved offset forward by components, so it is moved back
						// before the next tap adds into the same slot.
						offset -= components;
						index++;
					}
					offset -= components;
				}
				return;
			}
			for (int i = filter.ShowStream; i > 0; i--)
			{
				int sourceIndex = weights[index++];
				int count = weights[index++];
				int channel = 0;
				while (channel < components)
				{
					sums[offset + channel] = 0;
					channel++;
				}
				while (count-- > 0)
				{
					source.GetNthPixel(rowStart + sourceIndex, pixel, 0);
					channel = components;
					while (channel > 0)
					{
						sums[offset++] += (int)pixel[components - channel] * weights[index];
						channel--;
					}
					sourceIndex++;
					offset -= components;
					index++;
				}
				offset += components;
			}
		}
		/// <summary>
		/// Single-channel row filter. It fetches all of a column's taps in one GetNthPixels call
		/// and assigns each sum directly, so no zeroing is needed.
		/// </summary>
		private static void FilterRow1(int[] sums, int offset, PdfRenderingSurface source, int rowStart, Aspect filter)
		{
			int[] weights = filter.AttachView;
			int index = filter.AttachView[0];
			// Sized for a full source row, so a tap count up to source.Width fits.
			byte[] pixels = new byte[source.ChannelCount * source.Width];
			if (filter.TestNetwork)
			{
				// Mirrored: offset starts one past the last slot and is decremented before each
				// write.
				offset += filter.ShowStream;
				for (int i = filter.ShowStream; i > 0; i--)
				{
					int sum = 0;
					int j = 0;
					int sourceIndex = weights[index++];
					int count = weights[index++];
					source.GetNthPixels(rowStart + sourceIndex, count, pixels, 0);
					while (j < count)
					{
						sum += (int)pixels[j] * weights[index++];
						j++;
					}
					offset--;
					sums[offset] = sum;
				}
				return;
			}
			for (int i = filter.ShowStream; i > 0; i--)
			{
				int sum = 0;
				int j = 0;
				int sourceIndex = weights[index++];
				int count = weights[index++];
				source.GetNthPixels(rowStart + sourceIndex, count, pixels, 0);
				while (count-- > 0)
				{
					sum += (int)pixels[j] * weights[index++];
					j++;
				}
				sums[offset++] = sum;
			}
		}
		/// <summary>
		/// Two-channel row filter. Channels are interleaved, so tap j reads bytes 2j and 2j + 1.
		/// </summary>
		private static void FilterRow2(int[] sums, int offset, PdfRenderingSurface source, int rowStart, Aspect filter)
		{
			int[] weights = filter.AttachView;
			int index = filter.AttachView[0];
			byte[] pixels = new byte[source.ChannelCount * source.Width];
			if (filter.TestNetwork)
			{
				offset += 2 * filter.ShowStream;
				for (int i = filter.ShowStream; i > 0; i--)
				{
					int sum0 = 0;
					int sum1 = 0;
					int j = 0;
					int sourceIndex = weights[index++];
					int count = weights[index++];
					source.GetNthPixels(rowStart + sourceIndex, count, pixels, 0);
					while (j < count)
					{
						sum0 += (int)pixels[2 * j] * weights[index];
						sum1 += (int)pixels[2 * j + 1] * weights[index];
						index++;
						j++;
					}
					offset--;
					// Writes sum1 before sum0 while moving backward, which keeps the channel order
					// within each pixel when mirrored.
					sums[offset] = sum1;
					offset--;
					sums[offset] = sum0;
				}
				return;
			}
			for (int i = filter.ShowStream; i > 0; i--)
			{
				int sum0 = 0;
				int sum1 = 0;
				int j = 0;
				int sourceIndex = weights[index++];
				int count = weights[index++];
				source.GetNthPixels(rowStart + sourceIndex, count, pixels, 0);
				while (count-- > 0)
				{
					sum0 += (int)pixels[2 * j] * weights[index];
					sum1 += (int)pixels[2 * j + 1] * weights[index];
					index++;
					j++;
				}
				sums[offset++] = sum0;
				sums[offset++] = sum1;
			}
		}
		/// <summary>
		/// Four-channel row filter, chosen when the source has 4 channels. It sums channels 0 to 3
		/// and steps through pixels by ConnectSelection.
		/// </summary>
		private static void FilterRow4(int[] sums, int offset, PdfRenderingSurface source, int rowStart, Aspect filter)
		{
			int[] weights = filter.AttachView;
			int index = filter.AttachView[0];
			int components = filter.ConnectSelection;
			byte[] pixels = new byte[source.ChannelCount * source.Width];
			if (filter.TestNetwork)
			{
				offset += 4 * filter.ShowStream;
				for (int i = filter.ShowStream; i > 0; i--)
				{
					int sum0 = 0;
					int sum1 = 0;
					int sum2 = 0;
					int sum3 = 0;
					int j = 0;
					int sourceIndex = weights[index++];
					int count = weights[index++];
					source.GetNthPixels(rowStart + sourceIndex, count, pixels, 0);
					while (j < count)
					{
						sum0 += (int)pixels[j * components] * weights[index];
						sum1 += (int)pixels[j * components + 1] * weights[index];
						sum2 += (int)pixels[j * components + 2] * weights[index];
						sum3 += (int)pixels[j * components + 3] * weights[index];
						index++;
						j++;
					}
					offset--;
					sums[offset] = sum3;
					offset--;
					sums[offset] = sum2;
					offset--;
					sums[offset] = sum1;
					offset--;
					sums[offset] = sum0;
				}
				return;
			}
			for (int i = filter.ShowStream; i > 0; i--)
			{
				int sum0 = 0;
				int sum1 = 0;
				int sum2 = 0;
				int sum3 = 0;
				int j = 0;
				int sourceIndex = weights[index++];
				int count = weights[index++];
				source.GetNthPixels(rowStart + sourceIndex, count, pixels, 0);
				while (j < count)
				{
					sum0 += (int)pixels[j * components] * weights[index];
					sum1 += (int)pixels[j * components + 1] * weights[index];
					sum2 += (int)pixels[j * components + 2] * weights[index];
					sum3 += (int)pixels[j * components + 3] * weights[index];
					index++;
					j++;
				}
				sums[offset++] = sum0;
				sums[offset++] = sum1;
				sums[offset++] = sum2;
				sums[offset++] = sum3;
			}
		}
		/// <summary>
		/// Blends buffered rows into one output row. For each int in the row, it adds taps
		/// consecutive buffered rows from the first-row slot, each times its weight, and writes the
		/// clamped bytes at pixel offset.
		/// </summary>
		private static void WriteFilteredRow(PdfRenderingSurface target, int offset, int[] rows, Aspect filter, int rowLength, int outputRow, bool quality)
		{
			int[] weights = filter.AttachView;
			int index = filter.AttachView[outputRow];
			int column = 0;
			int taps = 0;
			byte[] output = new byte[rowLength];
			int position = 0;
			// Reads the first-row entry; what follows is the tap count, then the weights.
			int firstRow = weights[index++];
			taps = weights[index++];
			for (int i = rowLength; i > 0; i--)
			{
				// rows.Length / rowLength is the number of ring slots, so firstRow is mapped to
				// its slot the same way the row was stored.
				int bufferIndex = (firstRow % (rows.Length / rowLength)) * rowLength + column;
				int sum = 0;
				int weightIndex = index;
				for (int j = taps; j > 0; j--)
				{
					sum += rows[bufferIndex] * weights[weightIndex++];
					bufferIndex += rowLength;
					// Wraps to the start of the ring. With 4 slots, rowLength 6, firstRow 3 and
					// column 2, the index goes from 20 to 26 and wraps to 2.
					if (bufferIndex >= rows.Length)
					{
						bufferIndex -= rows.Length;
					}
				}
				// Each pass scales by 256, giving 65536 in total. A pixel of 200 under weights
				// that each sum to 256 yields 13107200, and adding 32768 then shifting right by 16
				// gives 200.
				sum = sum + 32768 >> 16;
				if (sum < 0)
				{
					sum = 0;
				}
				else if (sum > 255)
				{
					sum = 255;
				}
				output[position++] = (byte)sum;
				column++;
			}
			// rowLength divided by the channel count is the number of pixels written.
			target.SetNthPixels(offset, rowLength / target.ChannelCount, output, 0);
		}
	}
}
