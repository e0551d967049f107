/*
 * Shows one node of a hierarchical filter bound to an IHierarchyViewItem: a checkbox, a title and,
 * when the node has children, an expand arrow drawn with SkiaSharp. Each binding-context change
 * detaches from the old item, removes old child rows, then subscribes to the new item, copies its
 * title and selection and creates one nested HierarchyItemButton per child item, which repeats
 * this recursively. Checkbox changes are written to the item, and the item's SelectionChanged is
 * written back to the checkbox. Tapping toggles expansion; expanded children are stacked under the
 * header, indented by StandardSpace per level, and size changes bubble up through ItemSizeChanged.
 */
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Utilities;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;

using SkiaSharp;
using SkiaSharp.Views.Forms;

using Xamarin.Forms;
using CheckBox = VelbeVik.Controls.BasicControls.CheckBox;

namespace VelbeVik.Base.HierarchyFilter
{
	public class HierarchyItemButton : TileButton2
	{
		/// <summary>
		/// HideIcon is drawn while expanded and ExpandIcon while collapsed.
		/// </summary>
		private static readonly ImageProxy HideIcon = SvgImageProvider.ExpandDownIcon;
		private static readonly ImageProxy ExpandIcon = SvgImageProvider.ExpandArrowIcon;

		private readonly ExtendedLabel _titleLabel;
		private readonly CheckBox _checkBox;
		private readonly List<HierarchyItemButton> _childButtons;

		private ImageProxy _expandIcon;

		private bool _isExpanded;
		private IHierarchyViewItem _context;
		/// <summary>
		/// Height of the header row computed in OnGoodLayout; Draw reuses it to centre the arrow
		/// vertically, and it is zero before the first layout.
		/// </summary>
		private double _maxControlHeight;

		public HierarchyItemButton()
		{
			ClearAllViews();
			BackgroundColor = Color.Transparent;

			_titleLabel = new ExtendedLabel
			{
				HorizontalTextAlignment = TextAlignment.Start,
				TextColor = Colors.BaseTextColor(),
				FontStyle = FontStyleProvider.FSListViewItemSubtitle,
				AutomationId = "HierarchyItemButton_TitleLabel",
			};
			Children.Add(_titleLabel);

			_expandIcon = ExpandIcon;

			_checkBox = new CheckBox
			{
				IsEnabled = true,
				BackgroundColor = Color.Transparent,
				AutomationId = "HierarchyItemButton_CheckBox"
			};

			_checkBox.SelectionChanged += CheckBoxOnSelectionChanged;
			Children.Add(_checkBox);

			_childButtons = new List<HierarchyItemButton>();

			// The command can execute only while child rows exist, so tapping a leaf row never
			// toggles it.
			Command = new DelegateCommand(ToggleExpand, () => _childButtons.Any());
		}

		private void ToggleExpand()
		{
			_isExpanded = !_isExpanded;

			_expandIcon = _isExpanded ? HideIcon : ExpandIcon;
			foreach (var hierarchyItemButton in _childButtons)
			{
				hierarchyItemButton.IsVisible = _isExpanded;
			}

			// The item is told to expand only on opening; collapsing does not call it.
			if(_isExpanded)
				_context?.Expand();

			MakeDirty();
			InvalidateMeasure();
			// The row's own height changes, so the event tells the parent row or section to lay
			// out again.
			ItemSizeChanged?.Invoke(this, null);
		}

		private void CheckBoxOnSelectionChanged(object checkBox, bool isSelected)
		{
			// Selection changes are ignored unless the binding context is an IHierarchyViewItem.
			if (BindingContext is IHierarchyViewItem context)
			{
				context.IsSelected = isSelected;
			}
		}

		public bool IsSelected
		{
			get => _checkBox.Selected;
			private set => _checkBox.Selected = value;
		}

		public bool HideSeparator { get; set; }

		public override void Draw(object sender, SKPaintSurfaceEventArgs e)
		{
			SKCanvas canvas = e.Surface.Canvas;

			if (!HideSeparator)
			{
				// The separator sits half a scaled unit above the bottom edge and is inset by
				// StandardSpace on both sides.
				canvas.DrawLine(new SKPoint(AppConstants.StandardSpace, e.Info.Height - ScaleDimension(0.5)),
								new SKPoint(e.Info.Width - AppConstants.StandardSpace, e.Info.Height - ScaleDimension(0.5))
								, SkiaSharpHelper.ToPaint(Colors.BorderColor().ToSKColor()));
			}

			if (_childButtons.Any())
			{
				// The arrow is right-aligned and centred in the header: with a 60-high header and
				// a 24-high icon, y = (60 − 24) / 2 = 18.
				_expandIcon?.DrawIcon(canvas, false, new SKPoint((float)Width - _expandIcon.ImageSize.Width, (float)(_maxControlHeight - _expandIcon.ImageSize.Height) / 2));
			}
		}

		protected override Size OnGoodLayout(double width, double height, bool shouldLayout
			, MeasureConstraint measureConstraint)
		{
			// Keeps the checkbox's visibility in step with the row, which is hidden while its
			// parent is collapsed.
			_checkBox.IsVisible = IsVisible;

			var checkBoxSizeRequest = _checkBox.GoodMeasure(width, double.PositiveInfinity, MeasureConstraint.Width);
			// Title width is the row width minus two gaps, the checkbox and the arrow, and the
			// arrow space is reserved even without children: 300 − 10 − 24 − 10 − 24 = 232 for a
			// 300-wide row with gap 10 and 24-wide checkbox and icon.
			var titleSizeRequest = _titleLabel.Measure(width - AppConstants.StandardSpace - checkBoxSizeRequest.Width - AppConstants.StandardSpace - _expandIcon.ImageSize.Width, double.PositiveInfinity).Request;

			var maxControlWidth = width;
			// The header is as tall as the taller of checkbox and title plus a gap above and
			// below, but never shorter than MenuItemHeight.
			_maxControlHeight = System.Math.Max(System.Math.Max(AppConstants.StandardSpace * 2 + checkBoxSizeRequest.Height,
										 AppConstants.StandardSpace * 2 + titleSizeRequest.Height), AppConstants.MenuItemHeight);

			var currentX = AppConstants.StandardSpace + checkBoxSizeRequest.Width + AppConstants.StandardSpace;
			var currentY = (_maxControlHeight - titleSizeRequest.Height) / 2;

			if (shouldLayout)
			{
				_titleLabel.Layout(GetBounds(currentX, currentY, titleSizeRequest.Width, titleSizeRequest.Height));
				_checkBox.Layout(GetBounds(AppConstants.StandardSpace, (_maxControlHeight - checkBoxSizeRequest.Height) / 2,
										   checkBoxSizeRequest.Width,
										   checkBoxSizeRequest.Height));
			}

			// Child rows start directly below the header.
			currentY = _maxControlHeight;

			if (_isExpanded)
			{
				foreach (var childButton in _childButtons)
				{
					var sizeRequest =
						childButton.Measure(width - AppConstants.StandardSpace, double.PositiveInfinity).Request;
					if (shouldLayout)
					{
						childButton.IsVisible = true;
						childButton.Layout(GetBounds(AppConstants.StandardSpace, currentY, sizeRequest.Width,
													 sizeRequest.Height));
					}

					currentY += sizeRequest.Height;
				}
			}
			else
			{
				foreach (var childButton in _childButtons)
				{
					childButton.IsVisible = false;
				}
			}

			// The height is rounded before the int cast, so 123.6 gives 124 instead of being
			// truncated to 123.
			currentY = System.Math.Round(currentY);

			return new Size(maxControlWidth, (int)currentY);
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			// The old item must be unsubscribed while _context still points to it, before it is
			// replaced below.
			UnsubscribeContextEventsAndCommands();
			ClearChildren();

			if(!(BindingContext is IHierarchyViewItem context))
			{
				_context = null;
				return;
			}

			_context = context;
			SubscribeContextEventsAndCommands();
			PopulateFromContext();
			AddChildButtons();
		}

		private void SubscribeContextEventsAndCommands()
		{
			if (_context == null)
				return;

			_context.SelectionChanged += ContextOnIsSelectedChanged;
			_context.ChildViewItemsChanged += ContextOnChildViewItemsChanged;
		}

		private void UnsubscribeContextEventsAndCommands()
		{
			if (_context == null)
				return;

			_context.SelectionChanged -= ContextOnIsSelectedChanged;
			_context.ChildViewItemsChanged -= ContextOnChildViewItemsChanged;
		}

		private void PopulateFromContext()
		{
			if (_context == null)
				return;

			_titleLabel.Text = _context.Title;
			IsSelected = _context.IsSelected;
		}

		private void AddChildButtons()
		{
			if (_context == null)
				return;

			// Numbering starts from the current child count, which is zero after ClearChildren,
			// giving HierarchyItemButton0, HierarchyItemButton1 and so on.
			var startCount = _childButtons.Count;
			foreach (var viewItem in _context.ChildViewItems)
			{
				var newButton = new HierarchyItemButton
				{
					BindingContext = viewItem,
					AutomationId = $"HierarchyItemButton{startCount++}",
				};

				// Child size changes are relayed upward so the owning section lays out again.
				newButton.ItemSizeChanged += ChildItemOnSizeChanged;
				Children.Add(newButton);
				_childButtons.Add(newButton);
			}

			if (_childButtons.LastOrDefault() is HierarchyItemButton lastItem)
			{
				lastItem.HideSeparator = true;
			}
		}

		private void ClearChildren()
		{
			foreach (var hierarchyItemButton in _childButtons)
			{
				Children.Remove(hierarchyItemButton);
				// Clearing a child's context makes it unsubscribe from its item and clear its own
				// children, so the whole subtree is released.
				hierarchyItemButton.UnbindContext();
				hierarchyItemButton.ItemSizeChanged -= ChildItemOnSizeChanged;
			}

			_childButtons.Clear();
		}

		private void ContextOnIsSelectedChanged(object sender, bool isSelected)
		{
			// Keeps the checkbox in step when the item's selection is changed from elsewhere.
			_checkBox.Selected = isSelected;
		}

		private void ContextOnChildViewItemsChanged(object sender, System.EventArgs e)
		{
			// When the item's child list changes, every child row is rebuilt from scratch.
			ClearChildren();
			AddChildButtons();
		}

		private void ChildItemOnSizeChanged(object sender, System.EventArgs e)
		{
			// The original sender is kept, so the section receives the innermost row that changed
			// size.
			ItemSizeChanged?.Invoke(sender, e);
		}

		public event System.EventHandler ItemSizeChanged;

		private void UnbindContext()
		{
			BindingContext = null;
		}
	}
}
