/*
 * Shows a row of text buttons, one per added option, with a thin marker near the bottom of the
 * selected one. AddOption pairs each button with its value in two parallel lists that share an
 * index. It also wires the button's command to OptionSelectedAction, which checks
 * SelectionCommand, animates the marker and then executes the command. OnGoodLayout sizes the
 * buttons either to their text or as equal shares, then positions the marker from the selected
 * button's bounds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.Base;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;
using static VelbeVik.Controls.BasicControls.TileButton2;

namespace VelbeVik.Controls.BasicControls
{
	public class OptionsSelector<TOpt> : TileButtonBase2
	{
		/// <summary>
		/// Parallel to _optionTypes: index i in both lists refers to the same option, and
		/// SelectedOptionIndex indexes both.
		/// </summary>
		private readonly List<TileButton2> _options;
		private readonly List<TOpt> _optionTypes;

		private readonly VelbeVik.SubViews.Base.AbsoluteLayout _selectionMarker;
		/// <summary>
		/// Read only while SelectedOptionIndex is -1, to place the marker before any option has
		/// been selected.
		/// </summary>
		private int _defaultSelectionIndex;

		private bool _isEnabled;
		private Color _markerColor;

		public OptionsSelector()
		{
			_options = new List<TileButton2>();
			_optionTypes = new List<TOpt>();
			// The marker is the last child; AddOption inserts each button before it.
			_selectionMarker = new VelbeVik.SubViews.Base.AbsoluteLayout();
			Children.Add(_selectionMarker);
			// -1 stands for no selection until an option is picked or set.
			SelectedOptionIndex = -1;
		}

		protected override bool IsDrawable => false;

		public Color MarkerColor
		{
			get { return _markerColor; }
			set
			{
				_markerColor = value;
				_selectionMarker.BackgroundColor = _markerColor;
			}
		}

		public Color ButtonColor { get; set; }

		public Color ButtonColor2 { get; set; }

		public Color ButtonTextColor { get; set; }

		public int SelectedOptionIndex { get; private set; }

		public TOpt SelectedOption => SelectedOptionIndex < 0 ? default(TOpt) : _optionTypes[SelectedOptionIndex];

		/// <summary>
		/// Only buttons already added get the new value; AddOption does not copy it onto buttons
		/// added later.
		/// </summary>
		public override bool IsEnabled
		{
			get { return _isEnabled; }
			set
			{
				_isEnabled = value;
				foreach (var b in _options)
					b.IsEnabled = _isEnabled;
			}
		}

		public OptionsSelectorMode Mode { get; set; }

		/// <summary>
		/// Nullable command.  If CanExecute returns false, you will not be able to select the option.
		/// </summary>
		public DelegateCommand SelectionCommand { get; set; }

		public void Refresh()
		{
			MakeDirty();
			ForceLayout();
		}

		/// <summary>
		/// Matches on button text, which is the description passed to AddOption; FindIndex yields
		/// -1 when nothing matches.
		/// </summary>
		public void SetDefaultSelection(string optionDescription)
		{
			var index = _options.FindIndex(button => button.Text == optionDescription);
			_defaultSelectionIndex = index;
		}

		public Task UpdateSelectionMarker(TOpt option, CancellationToken token = default(CancellationToken))
		{
			// An option that is not in the list moves the marker to the first option instead.
			var index = _optionTypes.FindIndex(opt => opt.Equals(option));
			if (index < 0)
				index = 0;
			return UpdateSelectionMarker(index, true, token);		// animate by default when option set
		}

		private async Task UpdateSelectionMarker(int index, bool animate = false, CancellationToken token = default(CancellationToken))
		{
			// The index is stored first because GetMarkerBounds reads it.
			SelectedOptionIndex = index;
			if (animate)
			{
				await LayoutHelper.LayoutTo(_selectionMarker, GetMarkerBounds(), 250, Easing.CubicInOut, token);	// otherwise, marker position will not
				_selectionMarker.Layout(GetMarkerBounds());																				// be updated in some cases
			}
			else
				_selectionMarker.Layout(GetMarkerBounds());
			MakeDirty();
		}

		/// <summary>
		/// Insets the marker by StandardSpace on each side, puts its top 2 StandardSpace above the
		/// button's bottom edge, and gives it a height of MinimumWidth. For example, with
		/// StandardSpace 4 and a button at X 100, Y 0 that is 80 wide and 40 high, the marker gets
		/// X 104, Y 32 and width 72.
		/// </summary>
		private Rectangle GetMarkerBounds()
		{
			var index = SelectedOptionIndex == -1 ? _defaultSelectionIndex : SelectedOptionIndex;
			var button = _options[index];
			return new Rectangle(button.X + AppConstants.StandardSpace, button.Y + button.Height - AppConstants.StandardSpace * 2,
				button.Width - 2 * AppConstants.StandardSpace, AppConstants.MinimumWidth);
		}

		public void AddOption(TOpt option, string description, Color color)
		{
			// Descriptions act as keys here and in SetDefaultSelection, so adding a repeated one
			// throws.
			if (_options.Any(e => e.Text == description))
				throw new ArgumentException("Option already added", description);

			var optionButton = new OptionsSelectorButton
			{				
				TextColor = ButtonTextColor,
				Text = description,
				BackgroundColor = Color.Transparent,
				Kind = TileButtonStyle.SimpleHover
			};
			Children.Insert(Children.Count - 1, optionButton);

			_options.Add(optionButton);
			_optionTypes.Add(option);
			// The button's CanExecute lets the option through when SelectionCommand is null, and
			// OptionSelectedAction moves the marker when no command exists or the command allows it.
			optionButton.Command = new DelegateCommand(async () => await OptionSelectedAction(optionButton, option),
				() => SelectionCommand == null || SelectionCommand.CanExecute(option));
						
			MakeDirty();
		}

		private async Task OptionSelectedAction(TileButton2 optionButton, TOpt option)
		{
			var index = _options.IndexOf(optionButton);
			// Tapping the option that is already selected does nothing.
			if (SelectedOptionIndex == index) 
				return;
			if (!optionButton.IsEnabled)
				return;
			if (SelectionCommand == null || SelectionCommand.CanExecute(option))
			{
				// The marker animation is awaited, so SelectionCommand runs only after it
				// finishes.
				await UpdateSelectionMarker(index, true);
				SelectionCommand?.Execute(option);
			}
		}

		/// <summary>
		/// Add options using dictionary. Order of elements - first in collection, first on panel
		/// </summary>
		public void AddOptions(IDictionary<string, TOpt> options)
		{
			// Colors alternate in the dictionary's enumeration order: ButtonColor2 for the first
			// entry, then ButtonColor, and so on.
			var useButtonColor = false;
			foreach (var pair in options)
			{
				AddOption(pair.Value, pair.Key, useButtonColor ? ButtonColor : ButtonColor2);
				useButtonColor = !useButtonColor;
			}
			MakeDirty();
		}

		protected override Size OnGoodLayout(double width, double height, bool performLayout, MeasureConstraint measureConstraint)
		{
			var x = Margin.Left;
			if (Mode == OptionsSelectorMode.Smart)
			{
				int optionButtonHeight = AppConstants.OptionsSelectorSize;

				var optionItems = _options.Select(tileButton2 =>
				{
					// Each button is measured at the fixed height with up to the full width, then
					// padded by 2 StandardSpace in compact mode or 4 otherwise.
					var wrapWidth = tileButton2.GoodMeasure(width, optionButtonHeight, MeasureConstraint.WidthUpTo).Width +
						(AppConstants.IsCompact ? 2 * AppConstants.StandardSpace: 4 * AppConstants.StandardSpace);
					return new KeyValuePair<TileButton2, double>(tileButton2, wrapWidth);
				}).ToList();
			
				double coef = 1;
				var totalWidth = optionItems.Sum(e => e.Value);

				// When the padded widths overflow, every button shrinks by the same factor. For
				// example, widths 60 and 100 in a width of 120 give coef 0.75, so the buttons
				// become 45 and 75.
				if (totalWidth > 0 && totalWidth > width)
					coef = width / totalWidth;

				foreach (var optionItem in optionItems)
				{
					var optionItemWidth = optionItem.Value;
					var optionItemBounds = GetBounds(x, 0, optionItemWidth * coef, optionButtonHeight);
					optionItem.Key.Layout(optionItemBounds);
					x += optionItemWidth * coef;
				}
			}
			else
			{
				// Every button gets the same share of the width minus the horizontal margins.
				var horizontalMargin = Margin.HorizontalThickness;
				var optionWidth = (width - horizontalMargin) / _options.Count;
				var optionHeight = AppConstants.OptionsSelectorSize;
				foreach (var option in _options)
				{
					var bounds = GetBounds(x, 0, optionWidth, optionHeight);
					option.Layout(bounds);
					x += optionWidth;
				}
			}
			// The marker is placed after the buttons because its bounds come from the selected
			// button's layout.
			_selectionMarker.Layout(GetMarkerBounds());
			// The returned width is x, the right edge of the last button, so it includes
			// Margin.Left.
			return new Size(x, AppConstants.OptionsSelectorSize);
		}
	}
}
