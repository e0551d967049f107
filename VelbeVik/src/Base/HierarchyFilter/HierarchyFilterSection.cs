/*
 * Builds a filter panel with a header title, a reset button on the right and a scrolling stack of
 * HierarchyItemButton rows, one per top-level item given to SetSource. SetSource rebuilds the rows
 * inside a batch and subscribes to each row's ItemSizeChanged, so expanding or collapsing a row at
 * any depth makes the stack lay out again. IsAnyItemSelected walks the whole item tree to report
 * whether any node is checked. OnGoodLayout puts the title and reset button on one line near the
 * top and gives the scroll view the remaining height.
 */
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Controls;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.Buttons;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.Base;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.Base.HierarchyFilter
{
	public class HierarchyFilterSection : EmptyTileButton
	{
		/// <summary>
		/// Only the ClearFilterCommand setter gives this button a command.
		/// </summary>
		protected readonly ButtonWithTextUnderneath ClearFilterButton;
		protected readonly BasicDynamicLayout ScrollerStack;
		protected readonly ScrollView ScrollView;
		protected readonly string ItemAutomationIdPrefix;
		
		private readonly ExtendedLabel _titleLabel;
		private readonly List<HierarchyItemButton> _hierarchyButtons;

		/// <summary>
		/// A ToList snapshot of the last source, so later selection checks do not re-enumerate the
		/// caller's sequence; null until SetSource gets a non-null argument.
		/// </summary>
		private IEnumerable<IHierarchyViewItem> _viewItems;

		public HierarchyFilterSection()
		{
			_hierarchyButtons = new List<HierarchyItemButton>();
			BackgroundColor = Color.Transparent;

			_titleLabel = new ExtendedLabel
			{
				Text = "DocumentationSection_Categories".Localize(),
				FontStyle = FontStyleProvider.FSHeader,
			};
			Children.Add(_titleLabel);

			ClearFilterButton = new ButtonWithTextUnderneath
			{
				Text = "Reset".Localize(),
				Icon = SvgImageProvider.DocumentationSectionReset,
				AutomationId = "ResetButton"
			};
			Children.Add(ClearFilterButton);

			ScrollView = new PositionScrollView
			{
				HideScrollBar = false,
				Padding = new Thickness(0, 0, 10, 0)
			};
			Children.Add(ScrollView);

			ScrollerStack = new BasicDynamicLayout
			{
				BackgroundColor = Color.Transparent
			};

			ScrollView.Content = ScrollerStack;
			ItemAutomationIdPrefix = "FilterItem";
		}

		public DelegateCommand FilterCommand { get; set; }

		public DelegateCommand ClearFilterCommand
		{
			set => ClearFilterButton.Command = value;
		}

		public virtual void SetSource(IEnumerable<IHierarchyViewItem> viewItems)
		{
			// Removal and re-creation of the rows happen inside one batch, so the stack is
			// committed and laid out once instead of once per child.
			ScrollerStack.BatchBegin();

			RemoveFilterButtons();
			_viewItems = viewItems?.ToList();
			if (_viewItems != null)
			{
				_hierarchyButtons.Clear();
				foreach (var viewItem in _viewItems)
				{
					var newButton = new HierarchyItemButton
					{
						BindingContext = viewItem
					};

					// Expanding or collapsing a row, including changes forwarded up from nested
					// rows, reaches ItemOnSizeChanged and forces a new layout.
					newButton.ItemSizeChanged += ItemOnSizeChanged;
					// Spaces are stripped from the title, so "Main Area" gives
					// "HierarchyItemButton_MainArea"; Title must not be null here, or Replace
					// throws.
					newButton.AutomationId = "HierarchyItemButton_" + viewItem.Title.Replace(" ", "");
					_hierarchyButtons.Add(newButton);
					ScrollerStack.Children.Add(newButton);
				}

				// Only the final row loses its bottom separator line.
				if (ScrollerStack.Children.LastOrDefault() is HierarchyItemButton lastItem)
				{
					lastItem.HideSeparator = true;
				}
			}

			ScrollerStack.BatchCommit();
			// The stack is forced to re-measure after the commit so it takes the new rows' heights
			// into account.
			ScrollerStack.MakeDirty();
			ScrollerStack.ForceLayout();
		}

		public virtual void RemoveFilterButtons()
		{
			ScrollerStack.BatchBegin();
			foreach (var hierarchyButton in _hierarchyButtons)
			{
				// The handler is detached before removal so that rows that have been dropped can
				// no longer trigger a layout of this stack.
				hierarchyButton.ItemSizeChanged -= ItemOnSizeChanged;
				ScrollerStack.Children.Remove(hierarchyButton);
			}
			ScrollerStack.BatchCommit();
		}

		protected void ItemOnSizeChanged(object sender, System.EventArgs eventArgs)
		{
			ScrollerStack.MakeDirty();
			ScrollerStack.ForceLayout();
		}

		/// <summary>
		/// False when no source has been set; otherwise true if a node at any depth is selected.
		/// </summary>
		public bool IsAnyItemSelected => _viewItems?.Any(IsAnySelected) ?? false;

		private static bool IsAnySelected(IHierarchyViewItem hierarchyViewItem)
		{
			// Depth-first search that stops at the first selected node, whether parent or
			// descendant.
			if (hierarchyViewItem.IsSelected)
				return true;

			return hierarchyViewItem.ChildViewItems.Any(IsAnySelected);
		}

		protected override Size OnGoodLayout(double width, double height, bool shouldLayout
			, MeasureConstraint measureConstraint)
		{
			// 15 is used both as the top margin and as the left and right inset of the header
			// controls.
			var currentY = 15d;

			var titleSize = _titleLabel.Measure(width, height).Request;
			var resetButtonSize = ClearFilterButton.Measure(width, height).Request;

			if (shouldLayout)
			{
				_titleLabel.Layout(GetBounds(15, currentY, titleSize.Width, titleSize.Height));
				ClearFilterButton.Layout(GetBounds(width - 15 - resetButtonSize.Width, currentY, resetButtonSize.Width,
												   resetButtonSize.Height));
            }
			// Only the reset button's height moves the scroll view down: a 40-high button puts the
			// list at y = 15 + 40 + 15 = 70 with height − 70 left for it.
			currentY += resetButtonSize.Height + 15;

			if (shouldLayout)
				ScrollView.Layout(GetBounds(0, currentY, width - SafeArea.Right, height - currentY));

			// Always reports the full size it was given.
			return new Size(width, height);
		}
	}
}
