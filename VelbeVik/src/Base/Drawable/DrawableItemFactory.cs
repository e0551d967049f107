/*
 * Creates drawable items that know the screen density. Init stores a graphics helper, and
 * CreateDrawableItem builds an item and pushes the helper's current density into it through a
 * private interface, so code outside the factory cannot set the density. Items convert logical
 * units to physical pixels by multiplying by that density, and they draw only when visible and
 * when their Boundary size is not empty.
 */
using VelbeVik.Controls.ControlsBase;
using SkiaSharp;

namespace VelbeVik.Base.Drawable
{
	public class DrawableItemFactory
	{
		public abstract class DrawableItem : IDrawableItem, IGraphicsObject
		{
			private double _density;

			public bool IsVisible { get; set; }

			double IGraphicsObject.Density { set => _density = value; }

			protected float LogicalToPhysical(double logicalValue)
			{
				return (float)(logicalValue * _density);
			}

			protected SKPoint LogicalToPhysical(SKPoint point)
			{
				return new SKPoint((float)(point.X * _density), (float)(point.Y * _density));
			}

			protected SKSize LogicalToPhysical(SKSize size)
			{
				return new SKSize((float)(size.Width * _density), (float)(size.Height * _density));
			}

			protected SKRect LogicalToPhysical(SKRect rect)
			{
				// Converts the corner and the size separately. For example, at density 2 the
				// logical rect (10,5)-(30,15) becomes (20,10)-(60,30).
				var topLeft = LogicalToPhysical(new SKPoint(rect.Left, rect.Top));
				var size = LogicalToPhysical(new SKSize(rect.Width, rect.Height));
				return new SKRect(topLeft.X, topLeft.Y, topLeft.X + size.Width, topLeft.Y + size.Height);
			}

			public void Draw(SKCanvas canvas, SKRect boundingRect, TileButtonBase2 parent)
			{
				if (!IsVisible || Boundary.Size == SKSize.Empty)
					return;

				DrawItem(canvas, boundingRect, parent);
			}

			protected abstract void DrawItem(SKCanvas canvas, SKRect rect, TileButtonBase2 parent);

			public SKRect Boundary { get; set; } = SKRect.Empty;
		}

		private interface IGraphicsObject
		{
			double Density { set; }
		}

		/// <summary>
		/// Must run before CreateDrawableItem, which reads Density from the stored helper.
		/// </summary>
		public static void Init(IGraphicsHelper graphicsHelper)
		{
			_graphicsHelper = graphicsHelper;
		}

		static IGraphicsHelper _graphicsHelper;

		public static TDrawableItem CreateDrawableItem<TDrawableItem>() where TDrawableItem : DrawableItem, new()
		{
			var item = new TDrawableItem();
			((IGraphicsObject)item).Density = _graphicsHelper.Density;
			return item;
		}
	}
}
