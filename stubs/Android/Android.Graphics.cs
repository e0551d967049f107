// Stand-in for Android.Graphics and Android.Graphics.Drawables of Mono.Android: Color, Typeface, Paint, Canvas, Bitmap,
// BitmapFactory, Rect, BitmapDrawable; only the members that 004 calls. Bitmaps and canvases are SkiaSharp ones, and
// BitmapFactory reads image headers with SkiaSharp's codec.
using System;
using System.IO;
using Android.Content.Res;
using SkiaSharp;

namespace Android.Graphics
{
	public struct Color
	{
		private readonly int _argb;

		public Color(int argb)
		{
			_argb = argb;
		}

		public Color(byte r, byte g, byte b, byte a)
		{
			_argb = (a << 24) | (r << 16) | (g << 8) | b;
		}

		public static Color Black => new Color(unchecked((int)0xFF000000));
		public static Color White => new Color(unchecked((int)0xFFFFFFFF));
		public static Color Transparent => new Color(0);

		public byte A => (byte)(_argb >> 24);
		public byte R => (byte)(_argb >> 16);
		public byte G => (byte)(_argb >> 8);
		public byte B => (byte)_argb;

		public int ToArgb() => _argb;

		public static implicit operator int(Color color) => color._argb;

		public override string ToString() => "#" + ((uint)_argb).ToString("X8");
	}

	/// <summary>A font loaded from the app's assets; the file is only named, not parsed.</summary>
	public class Typeface : Java.Lang.Object
	{
		private Typeface(string source)
		{
			Source = source;
		}

		public string Source { get; }

		public static Typeface CreateFromAsset(AssetManager assets, string path) => new Typeface(assets.PathOf(path));
	}

	[Flags]
	public enum PaintFlags
	{
		AntiAlias = 1
	}

	public class Paint : Java.Lang.Object
	{
		public Paint(PaintFlags flags)
		{
			AntiAlias = (flags & PaintFlags.AntiAlias) != 0;
		}

		public bool AntiAlias { get; set; }
		public float StrokeWidth { get; set; }
		public Color Color { get; set; }
		internal Style PaintStyle { get; private set; }

		public void SetStyle(Style style) => PaintStyle = style;

		/// <summary>
		/// Does nothing here; on Android the paint draws a shadow behind what it paints.
		/// </summary>
		public void SetShadowLayer(float radius, float dx, float dy, Color shadowColor)
		{
		}

		internal SKPaint ToSkia() => new SKPaint { IsAntialias = AntiAlias, StrokeWidth = StrokeWidth, Color = new SKColor((uint)Color.ToArgb()), Style = PaintStyle == Style.Stroke ? SKPaintStyle.Stroke : SKPaintStyle.Fill };

		public sealed class Style : Java.Lang.Object
		{
			private Style()
			{
			}

			public static Style Fill { get; } = new Style();
			public static Style Stroke { get; } = new Style();
		}
	}

	public class Rect : Java.Lang.Object
	{
		public Rect(int left, int top, int right, int bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		public int Left { get; set; }
		public int Top { get; set; }
		public int Right { get; set; }
		public int Bottom { get; set; }
	}

	public class Bitmap : Java.Lang.Object
	{
		internal Bitmap(SKBitmap bitmap)
		{
			Skia = bitmap;
		}

		internal SKBitmap Skia { get; }

		public int Width => Skia.Width;

		public int Height => Skia.Height;

		/// <summary>
		/// The config is ignored and a size under 1 becomes 1; Android throws for a width or height
		/// of 0 or less.
		/// </summary>
		public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(new SKBitmap(Math.Max(width, 1), Math.Max(height, 1)));

		public bool Compress(CompressFormat format, int quality, Stream stream)
		{
			using (SKImage image = SKImage.FromBitmap(Skia))
			using (SKData data = image.Encode(format == CompressFormat.Jpeg ? SKEncodedImageFormat.Jpeg : SKEncodedImageFormat.Png, quality))
			{
				data.SaveTo(stream);
			}
			return true;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Skia.Dispose();
			}
		}

		public sealed class Config : Java.Lang.Object
		{
			private Config()
			{
			}

			public static Config Argb8888 { get; } = new Config();
		}

		public sealed class CompressFormat : Java.Lang.Object
		{
			private CompressFormat()
			{
			}

			public static CompressFormat Png { get; } = new CompressFormat();
			public static CompressFormat Jpeg { get; } = new CompressFormat();
		}
	}

	public class Canvas : Java.Lang.Object
	{
		private readonly SKCanvas _canvas;

		public Canvas(Bitmap bitmap)
		{
			_canvas = new SKCanvas(bitmap.Skia);
		}

		public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint)
		{
			using (SKPaint skPaint = paint.ToSkia())
			{
				_canvas.DrawLine(startX, startY, stopX, stopY, skPaint);
			}
		}

		internal void DrawBitmap(Bitmap bitmap, Rect bounds) => _canvas.DrawBitmap(bitmap.Skia, SKRect.Create(bounds.Left, bounds.Top, bounds.Right - bounds.Left, bounds.Bottom - bounds.Top));

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_canvas.Dispose();
			}
		}
	}

	public static class BitmapFactory
	{
		/// <summary>Decodes the image; with InJustDecodeBounds only its size is read into the options and null comes back.</summary>
		public static Bitmap DecodeStream(Stream stream, Rect outPadding, Options opts)
		{
			using (var managed = new SKManagedStream(stream))
			using (SKCodec codec = SKCodec.Create(managed))
			{
				if (codec == null)
				{
					if (opts != null)
					{
						opts.OutWidth = opts.OutHeight = -1;
					}
					return null;
				}
				int sample = Math.Max(opts?.InSampleSize ?? 1, 1);
				if (opts != null)
				{
					opts.OutWidth = codec.Info.Width / sample;
					opts.OutHeight = codec.Info.Height / sample;
					if (opts.InJustDecodeBounds)
					{
						return null;
					}
				}
				// Always decodes at full size; InSampleSize only shrinks the reported OutWidth and
				// OutHeight here, while Android returns the smaller bitmap.
				return new Bitmap(SKBitmap.Decode(codec));
			}
		}

		/// <summary>Platform art is not shipped: a blank 24x24 placeholder.</summary>
		public static Bitmap DecodeResource(Resources resources, int id) => Bitmap.CreateBitmap(24, 24, Bitmap.Config.Argb8888);

		public class Options : Java.Lang.Object
		{
			public bool InJustDecodeBounds { get; set; }
			public int InSampleSize { get; set; }
			public int OutWidth { get; set; }
			public int OutHeight { get; set; }
		}
	}
}

namespace Android.Graphics.Drawables
{
	public class BitmapDrawable : Java.Lang.Object
	{
		private readonly Bitmap _bitmap;

		public BitmapDrawable(Android.Content.Res.Resources resources, Bitmap bitmap)
		{
			_bitmap = bitmap;
			// Bounds start at the bitmap's size here; a drawable on Android starts with empty
			// bounds until SetBounds is called.
			Bounds = new Rect(0, 0, bitmap.Width, bitmap.Height);
		}

		public Rect Bounds { get; private set; }

		public void SetBounds(int left, int top, int right, int bottom) => Bounds = new Rect(left, top, right, bottom);

		public void Draw(Canvas canvas) => canvas.DrawBitmap(_bitmap, Bounds);

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_bitmap.Dispose();
			}
		}
	}
}
