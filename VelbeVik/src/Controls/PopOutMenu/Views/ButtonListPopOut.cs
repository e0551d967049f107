/*
 * Shows an ItemsListPopOutContext as a vertical column of SlimTextTileButton children, one per
 * item, carrying each item's text and command. Layout insets the buttons by BorderWidth on every
 * side and separates them by ButtonSpacing.
 */
using System;
using System.Collections.Generic;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.Buttons;
using VelbeVik.ViewModels;
using Xamarin.Forms;

namespace VelbeVik.Controls.PopOutMenu.Views
{
	using VelbeVik.Utilities.Layout;

	public class ButtonListPopOut : PopOutMenuBase
	{
		public double BorderWidth { get; set; } = AppConstants.StandardSpace / 4;

		public double ButtonSpacing { get; set; } = 1;

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			if (!(BindingContext is ItemsListPopOutContext context))
				return;

			// Clearing first stops a new context from appending to the previous buttons. A binding
			// context of any other type returns early and leaves existing children untouched.
			ClearAllViews();
			CreateButtons(context.Items);
		}

		private void CreateButtons(IEnumerable<ContextListItem> items)
		{
			foreach (var item in items)
			{
				Children.Add(new SlimTextTileButton()
				{
					Text = item.Text,
					Command = item.Command,
					BackgroundColor = Colors.ControlsBackgroundColor(),
					TextColor = Colors.BaseTextColor()
				});
			}
		}

		/// <summary>
		/// Each button gets the full width minus both side borders. The returned width is the
		/// widest requested button plus the borders, not the width offered.
		/// </summary>
		protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
		{
			var y = BorderWidth;
			var maxWidth = 0d;

			var sideMarginWidth = BorderWidth * 2;
			var buttonWidth = width - sideMarginWidth;

			foreach (var child in Children)
			{
				var measure = child.Measure(buttonWidth, height);
				if (shouldLayout)
					child.Layout(new Rectangle(BorderWidth, y, buttonWidth, measure.Request.Height));
				maxWidth = Math.Max(maxWidth, measure.Request.Width);
				y += measure.Request.Height + ButtonSpacing;
			}

			// The loop leaves a trailing ButtonSpacing after the last button; this swaps it for
			// the bottom border. With BorderWidth 2, spacing 1 and two 40-high buttons, y is
			// 2+41+41=84, then 84+2-1=85, which equals 2+40+1+40+2. With no children the height is
			// 3.
			y += BorderWidth - ButtonSpacing;

			return new Size(maxWidth + sideMarginWidth, y);
		}
	}
}
