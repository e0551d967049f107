/*
 * Lays out a header strip of section tiles, which wrap into several rows when narrow, plus a
 * flowing band of sub-section tiles beneath them. Section taps are forwarded as SectionClicked.
 * Selecting sub-sections moves them out of SubSections. OnGoodLayout is the main pass: it picks
 * SectionRowCount, computes bounds for sections and selected sub-sections, lays out the unselected
 * sub-sections through GetSubSectionsBounds, sizes the shadows, and only then applies the section
 * bounds. LayoutSections repositions already placed sections while the header shrinks. Both passes
 * share the _busyLayout flag, so neither runs while the other is in progress.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VelbeVik.Base.GenericView;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using ElementEventArgs = Xamarin.Forms.ElementEventArgs;

namespace VelbeVik.Controls.StickyHeader
{
	public class StickyHeader : ScrollableTileButtonBase2
	{
		/// <summary>
		/// Re-entry guard shared by LayoutSections and OnGoodLayout; a child Layout call made while
		/// it is set cannot start a nested pass.
		/// </summary>
		private bool _busyLayout;
		private const double MinWidth = 150.0;
		private double _controlMaxHeight;
		private const double SubSectionControlHeight = 44;
		private double _lastSubSectionsHeight;
		/// <summary>
		/// Section tiles in index order; the layout methods assign them from the last index down,
		/// so the highest index lands at the left of the top row.
		/// </summary>
		private List<StickyHeaderControl> _sections;

		private StickyHeaderControl _selectedSection;

		public ShadowFrame ShadowFrame;
		public ShadowFrame TempShadowFrame;
		/// <summary>
		/// The two shadow frames are added before any section so that the Sections setter, which
		/// keeps ShadowFrame children, never removes them.
		/// </summary>
		public StickyHeader()
		{
			BackgroundColor = Colors.StickyHeaderBackgroundColor();

			SelectedSubSections = new ObservableCollection<SubSectionStickyHeaderControl>();
			SelectedSubSections.CollectionChanged += SelectedSubSectionsOnCollectionChanged;
			SubSections = new List<SubSectionStickyHeaderControl>();
			ShadowFrame = new ShadowFrame();
			TempShadowFrame = new ShadowFrame();
			Children.Add(ShadowFrame);
			Children.Add(TempShadowFrame);
			ChildAdded += OnChildAdded;
			ChildRemoved += OnChildRemoved;
			GestureRecognizers.Clear();
		}

		protected override bool IsDrawable
		{
			get { return false; }
		}

		/// <summary>
		/// The value must be non-null. Handlers on the previous list are detached before it is
		/// replaced so old tiles stop raising SectionClicked.
		/// </summary>
		public List<StickyHeaderControl> Sections
		{
			get { return _sections; }
			set
			{
				if (_sections?.Count > 0)
					foreach (var control in _sections)
						control.ShowSubSections -= StickyHeaderControlOnShowSubSections;
				_sections = value;
				// Walks backwards so RemoveAt does not shift indices still to be visited. Removed
				// sub-section children also leave SubSections through OnChildRemoved.
				for (var i = Children.Count - 1; i > -1; i--)
				{
					if (Children[i] is ShadowFrame) continue;
					Children.RemoveAt(i);
				}
				foreach (var control in _sections)
				{
					control.ShowSubSections += StickyHeaderControlOnShowSubSections;
					Children.Add(control);
				}
			}
		}

		public List<SubSectionStickyHeaderControl> SubSections { get; }

		public ObservableCollection<SubSectionStickyHeaderControl> SelectedSubSections { get; set; }

		public int SectionRowCount { get; set; } = 1;

		/// <summary>
		/// The getter overwrites the backing field with rows times the one-row height, so a value
		/// given to the setter lasts only until the next read.
		/// </summary>
		public double ControlMaxHeight
		{
			get
			{
				_controlMaxHeight = SectionRowCount * ControlOneRowMaxHeight;
				return _controlMaxHeight;
			}
			set { _controlMaxHeight = value; }
		}

		public int ControlMinHeight
		{
			get
			{
				return SectionRowCount * ControlOneRowMinHeight;
			}
		}

		public int ControlOneRowMaxHeight { get { return AppConstants.StickyHeaderSectionMaxHeight; } }
		public int ControlOneRowMinHeight { get { return AppConstants.StickyHeaderSectionMinHeight; } }

		public double SubSectionsHeight { get; set; }

		/// <summary>
		/// Clamped to the range 0 to 1 on each read, e.g. a stored 1.4 reads as 1 and -0.2 reads as
		/// 0.
		/// </summary>
		public double LastSubSectionsHeight
		{
			get
			{
				if (_lastSubSectionsHeight < 0) _lastSubSectionsHeight = 0;
				if (_lastSubSectionsHeight > 1) _lastSubSectionsHeight = 1;
				return _lastSubSectionsHeight;
			}
			set { _lastSubSectionsHeight = value; }
		}

		public bool ForceSingleSection { get; set; }

		public bool AnimatingNewSection { get; set; }
		public event EventHandler SectionClicked;

		/// <summary>
		/// Keeps SubSections holding only unselected sub-sections: a newly selected item leaves
		/// SubSections but stays a child, and a deselected item is removed from Children, which
		/// also drops it from SubSections through OnChildRemoved.
		/// </summary>
		private void SelectedSubSectionsOnCollectionChanged(object sender, 
			System.Collections.Specialized.NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
		{
			var newItems = notifyCollectionChangedEventArgs.NewItems;
			var oldItems = notifyCollectionChangedEventArgs.OldItems;
			if (newItems != null && newItems.Count > 0)
			{
				foreach (var newItem in newItems)
				{
					var castedItem = newItem as SubSectionStickyHeaderControl;
					if (castedItem != null)
					{
						SubSections.Remove(castedItem);
					}
				}
			}
			if (oldItems != null && oldItems.Count > 0)
			{
				foreach (var newItem in oldItems)
				{
					var castedItem = newItem as SubSectionStickyHeaderControl;
					if (castedItem != null)
					{
						Children.Remove(castedItem);
					}
				}
			}
		}
		private void OnChildRemoved(object sender, ElementEventArgs elementEventArgs)
		{
			var control = elementEventArgs.Element as SubSectionStickyHeaderControl;
			if (control != null) SubSections.Remove(control);
		}

		private void OnChildAdded(object sender, ElementEventArgs elementEventArgs)
		{
			var control = elementEventArgs.Element as SubSectionStickyHeaderControl;
			if (control != null) SubSections.Add(control);
		}

		private void StickyHeaderControlOnShowSubSections(object sender, EventArgs eventArgs)
		{
			SectionClicked?.Invoke(sender, eventArgs);
		}

		
		/// <summary>
		/// Moves the visible sections for a header squeezed to controlHeight. Each row is placed at
		/// controlHeight / SectionRowCount below the previous one but keeps the full one-row
		/// height. Example: 2 rows of 60 (max 120), controlHeight 80, Y 0 gives a start y of -20
		/// and a second row at 20.
		/// </summary>
		public void LayoutSections(double controlHeight)
		{
			if (_busyLayout) return;
			if (_sections == null || _sections.Count == 0) return;
			_busyLayout = true;
			var y = -((ControlMaxHeight - controlHeight) / SectionRowCount + Y);
			double lastY = -1;
			for (var i = _sections.Count - 1; i > -1; i--)
			{
				if (!_sections[i].IsVisible)
				{
					continue;
				}
				// Rows are detected from the sections' current Y: walking backwards, a larger Y
				// than the previous visible section means the next row has started.
				if (lastY < 0)
				{
					lastY = _sections[i].Y;
				}
				if (lastY < _sections[i].Y)
				{
					lastY = _sections[i].Y;
					y += (controlHeight / SectionRowCount);
				}
				_sections[i].Layout(new Xamarin.Forms.Rectangle(_sections[i].X, y, _sections[i].Width, ControlOneRowMaxHeight));
			}
			foreach (var series in SelectedSubSections)
			{
				series.Layout(new Xamarin.Forms.Rectangle(series.X, -Y, series.Width, controlHeight));
			}
			_busyLayout = false;
		}

		public void SelectedSection(StickyHeaderControl section = null)
		{
			_selectedSection = section;
		}

		/// <summary>
		/// When sub-sections are selected or no sections exist, the height comes from the current
		/// SectionRowCount without recounting rows.
		/// </summary>
		public double MeasureSection(double width)
		{
			if (SelectedSubSections != null && _sections != null)
			{
				if (SelectedSubSections.Count > 0 || _sections.Count == 0) return ControlMaxHeight;
				var newControlWidth = EmptyTileButton.CalculateEvenValue((width - SafeArea.HorizontalMargins) / _sections.Count);
				SectionRowCount = 1;
				// Adds rows until each tile in a row is at least MinWidth. Example with margins 0,
				// width 600 and 5 sections: 120 per tile is too narrow, so rows become 2, and 600
				// / (5 / 2) gives 300 per tile and the loop stops.
				if (newControlWidth < MinWidth && !ForceSingleSection)
					while (newControlWidth < MinWidth)
					{
						SectionRowCount++;
						newControlWidth = EmptyTileButton.CalculateEvenValue((width - SafeArea.HorizontalMargins) / (_sections.Count / SectionRowCount));
					}
			}
			return ControlMaxHeight;
		}


		protected override Size OnGoodLayout(double width, double height, bool shouldLayout,
			MeasureConstraint measureConstraint)
		{
			// During a section animation, or with nothing to place, the given size is returned
			// without moving any child.
			if (_busyLayout || AnimatingNewSection || _sections == null || _sections.Count == 0)
			{
				return new Size(width, height);
			}
			_busyLayout = true;
			var layoutableChildren = SubSections;
			var newControlWidth = EmptyTileButton.CalculateEvenValue((width - SafeArea.HorizontalMargins) / _sections.Count);
			SectionRowCount = 1;
			if (newControlWidth < MinWidth && SelectedSubSections.Count == 0 && !ForceSingleSection)
				while (newControlWidth < MinWidth)
				{
					SectionRowCount++;
					newControlWidth = EmptyTileButton.CalculateEvenValue((width - SafeArea.HorizontalMargins) / (_sections.Count / SectionRowCount));
				}

			var currentX = 0.0;
			var sectionControlsBounds = new Collection<Tuple<TileButtonBase2, Xamarin.Forms.Rectangle>>();
			// With a section selected, only that tile is placed, at the origin with its current
			// width on a single row; the other sections get no bounds in this pass.
			if (_selectedSection != null)
			{
				newControlWidth = EmptyTileButton.CalculateEvenValue(_selectedSection.Width);
				_selectedSection.Layout(GetBounds(0, 0, newControlWidth, ControlOneRowMaxHeight));
				SectionRowCount = 1;
			}
			else
			{
				//Calculate Controls Width
				var yDis = 0;
				// When the header is shorter than its full height, each row is offset by the
				// per-row shortfall. Example: row height 60, 2 rows, height 80 gives yDis 20.
				if (height < SectionRowCount * ControlOneRowMaxHeight)
				{
					yDis = (int)(ControlOneRowMaxHeight - height / SectionRowCount);
				}
				// Integer division puts the remainder in the last row. With 5 sections in 2 rows
				// the first row holds sections 4 and 3 and the last row holds 2, 1 and 0.
				var itemInRowCount = _sections.Count / SectionRowCount;
				newControlWidth = (int)((width - SafeArea.HorizontalMargins) / itemInRowCount);
				var controlCount = _sections.Count - 1;
				for (var j = 0; j < SectionRowCount; j++)
				{
					if (j == SectionRowCount - 1)
					{
						itemInRowCount = _sections.Count - (SectionRowCount - 1) * itemInRowCount;
						newControlWidth = (int)((width - SafeArea.HorizontalMargins) / itemInRowCount);
						if (height < SectionRowCount * ControlOneRowMaxHeight)
						{
							yDis = ControlOneRowMaxHeight * (SectionRowCount - 1);
						}
					}

					for (var k = 0; k < itemInRowCount; k++)
					{
						// nx is the right edge of tile k: an equal share of the width inside the
						// margins, shifted by half the margins.
						var nx = (k + 1) * (width - SafeArea.HorizontalMargins) / itemInRowCount +
								 SafeArea.HorizontalMargins / 2.0;

						if (k == itemInRowCount - 1)
						{
							//Adding extra to end control to give it more padding from the edge of the screen. (Behind the menu button)
							nx += (int)EmptyTileButton.ScaleDimension(AppConstants.StickyHeaderSpacing) + (int)SafeArea.HorizontalMargins / 2;
							// The first SafeArea argument takes the left inset and the second the
							// right one, so the outer tiles of each row absorb the screen margins.
							_sections[controlCount].SafeArea = new SafeArea(0, SafeArea.HorizontalMargins / 2, 0, 0);
						}
						else if (k == 0)
						{
							_sections[controlCount].SafeArea = new SafeArea(SafeArea.HorizontalMargins / 2, 0, 0, 0);
						}
						else
						{
							_sections[controlCount].SafeArea = SafeArea.Empty;
						}
						nx = EmptyTileButton.CalculateEvenValue(nx);
						// Hidden sections take the new X and width but keep their current Y and
						// height.
						var childBounds = _sections[controlCount].IsVisible
							? new Xamarin.Forms.Rectangle(currentX, yDis, nx - currentX, ControlOneRowMaxHeight)
							: new Xamarin.Forms.Rectangle(currentX, _sections[controlCount].Y, nx - currentX, _sections[controlCount].Height);
						sectionControlsBounds.Add(new Tuple<TileButtonBase2, Xamarin.Forms.Rectangle>(_sections[controlCount],
							childBounds));

						currentX = nx;

						controlCount--;
					}
					if (height < SectionRowCount * ControlOneRowMaxHeight)
					{
						yDis += (int)(ControlOneRowMaxHeight - height / SectionRowCount);
					}
					else
					{
						yDis += ControlOneRowMaxHeight;
					}
					currentX = 0.0;
				}
			}

			// Selected sub-sections sit in one line after the section tiles, starting at
			// newControlWidth and bottom-aligned within the row height using the first item's
			// height. The last one stretches to the header's right edge plus the spacing.
			if (SelectedSubSections.Count > 0 && height > ControlOneRowMaxHeight - 1)
			{
				currentX = newControlWidth;
				for (var i = 0; i < SelectedSubSections.Count - 1; i++)
				{
					sectionControlsBounds.Add(new Tuple<TileButtonBase2, Xamarin.Forms.Rectangle>(SelectedSubSections[i],
						new Xamarin.Forms.Rectangle(currentX, ControlOneRowMaxHeight - SelectedSubSections[0].Height,
							SelectedSubSections[i].ControlSize.Width, SelectedSubSections[0].Height)));
					currentX += (int)SelectedSubSections[i].ControlSize.Width;
				}
				sectionControlsBounds.Add(new Tuple<TileButtonBase2, Xamarin.Forms.Rectangle>(SelectedSubSections.Last(),
					new Xamarin.Forms.Rectangle(currentX, ControlOneRowMaxHeight - SelectedSubSections[0].Height,
						Width - currentX + EmptyTileButton.ScaleDimension(AppConstants.StickyHeaderSpacing), SelectedSubSections[0].Height)));
			}

			

			// Unselected sub-sections are laid out immediately with translations reset, while the
			// section bounds collected above are applied only after the shadows.
			if (layoutableChildren.Count > 0)
			{
				//Additional Series
				var subSectionBounds = GetSubSectionsBounds(SubSections, SubSectionControlHeight);
				foreach (var newBound in subSectionBounds)
				{
					newBound.Item1.TranslationX = 0;
					newBound.Item1.TranslationY = 0;
					newBound.Item1.Layout(newBound.Item2);
				}
			}
			//Layout Shadows
			LayoutShadows(width, height);
			foreach (var sectionBound in sectionControlsBounds)
			{
				sectionBound.Item1.Layout(GetBounds(sectionBound.Item2));
			}
			_busyLayout = false;
			return new Size(width, height);
		}

		/// <summary>
		/// The main shadow is as tall as the larger of the one-row height and the truncated height,
		/// plus the shadow size; TempShadowFrame is kept at 1 by 1.
		/// </summary>
		public void LayoutShadows(double width, double height)
		{
			var ySize = ControlOneRowMaxHeight;
			if (ySize < height)
			{
				ySize = (int)height;
			}
			ySize += (int)AppConstants.ShadowSize;
			ShadowFrame.Layout(GetBounds(0, 0, width, ySize));
			TempShadowFrame.Layout(GetBounds(0, 0, 1, 1));
		}
		/// <summary>
		/// Get control bounds for each section control.
		/// This works and get bounds for all sections
		/// </summary>
		public List<Xamarin.Forms.Rectangle> GetSectionsBounds(double width = -1, bool withoutSelected = false)
		{
			if (width < 0)
			{
				width = Width;
			}
			var newControlWidth = EmptyTileButton.CalculateEvenValue((width - SafeArea.HorizontalMargins) / _sections.Count);
			SectionRowCount = 1;
			// The | binds tighter than &&, so withoutSelected lets rows wrap even while
			// sub-sections are selected, as long as ForceSingleSection is off.
			if (newControlWidth < MinWidth && SelectedSubSections.Count == 0 | withoutSelected && !ForceSingleSection)
			{
				while (newControlWidth < MinWidth)
				{
					SectionRowCount++;
					newControlWidth =
						EmptyTileButton.CalculateEvenValue((width - SafeArea.HorizontalMargins) / (_sections.Count / SectionRowCount));
				}
			}
			var currentX = 0;
			var result = new List<Xamarin.Forms.Rectangle>();
			var controlCount = _sections.Count - 1;
			var yDis = 0;
			var itemInRowCount = _sections.Count / SectionRowCount;
			for (var j = 0; j < SectionRowCount; j++)
			{
				if (j == SectionRowCount - 1)
				{
					itemInRowCount = _sections.Count - (SectionRowCount - 1) * itemInRowCount;
					if (Height < SectionRowCount * ControlOneRowMaxHeight)
					{
						yDis = ControlOneRowMaxHeight * (SectionRowCount - 1);
					}
				}
				for (var k = 0; k < itemInRowCount; k++)
				{
					var nx = (int)((k + 1) * (width - SafeArea.HorizontalMargins) / itemInRowCount) + (int)SafeArea.Left;
					if (k == itemInRowCount - 1)
					{
						nx += (int)EmptyTileButton.ScaleDimension(AppConstants.StickyHeaderSpacing) + (int)SafeArea.Right;
						_sections[controlCount].SafeArea = new SafeArea(0, SafeArea.Right, 0, 0);
					}
					else if (k == 0)
					{
						_sections[controlCount].SafeArea = new SafeArea(SafeArea.Left, 0, 0, 0);
					}
					else
					{
						_sections[controlCount].SafeArea = SafeArea.Empty;
					}
					var childBounds = new Xamarin.Forms.Rectangle(currentX, yDis, nx - currentX, ControlOneRowMaxHeight);
					result.Add(childBounds);
					// The index is not decremented past zero, so extra slots would reuse section
					// 0.
					if (controlCount > 0)
						controlCount--;
					currentX = nx;
				}

				if (Height < SectionRowCount * ControlOneRowMaxHeight && !withoutSelected)
				{
					yDis += (int)(ControlOneRowMaxHeight - Height / SectionRowCount);
				}
				else
				{
					yDis += ControlOneRowMaxHeight;
				}
				currentX = 0;
			}
			return result;
		}


		/// <summary>
		/// Flows sub-section tiles into rows of SubSectionControlHeight and returns each tile with
		/// its final bounds; the width parameter is an X offset added to every rectangle. The first
		/// pass collects natural widths, measuring each control as a temporary child when
		/// addControls is set. The second pass fills rows and widens each finished row to span the
		/// header.
		/// </summary>
		public Collection<Tuple<SubSectionStickyHeaderControl, Xamarin.Forms.Rectangle>> GetSubSectionsBounds(
			IReadOnlyList<SubSectionStickyHeaderControl> subSectionList, double height = SubSectionControlHeight,
			bool addControls = false, double width = 0)
		{
			var currentX = 0.0;
			var rectangles = new Collection<Tuple<SubSectionStickyHeaderControl, Xamarin.Forms.Rectangle>>();
			var result = new Collection<Tuple<SubSectionStickyHeaderControl, Xamarin.Forms.Rectangle>>();
			var layoutableChildren = new List<Xamarin.Forms.Rectangle>();
			foreach (var control in subSectionList)
			{
				var size = control.ControlSize;
				if (addControls)
				{
					Children.Add(control);
					size = control.GoodMeasure(Width - SafeArea.HorizontalMargins, control.LineHeight, MeasureConstraint.Height);
					Children.Remove(control);
				}
				var newControlWidth = EmptyTileButton.CalculateEvenValue(size.Width);
				var newBounds = new Xamarin.Forms.Rectangle(currentX, control.Y, newControlWidth, height);
				rectangles.Add(new Tuple<SubSectionStickyHeaderControl, Xamarin.Forms.Rectangle>(control, newBounds));
				currentX += newControlWidth;
			}
			currentX = 0.0;
			var row = 0;
			var i = -1;
			var count = 0;
			//Get the Y value
			var y = addControls ? ControlMaxHeight : (int)LayoutHeight - SubSectionsHeight;
			var first = true;
			foreach (var rectangle in rectangles)
			{
#pragma warning disable RCS1242
				// An item that would reach the usable width starts a new row, except the very
				// first item, which is always placed even if it is wider.
				if (currentX + rectangle.Item2.Width < Width - SafeArea.HorizontalMargins || first)
#pragma warning restore RCS1242
				{
					layoutableChildren.Add(new Xamarin.Forms.Rectangle(width + currentX, y + SubSectionControlHeight * row, rectangle.Item2.Width,
						rectangle.Item2.Height));
					currentX = currentX + rectangle.Item2.Width;
					count++;
					first = false;
				}
				else
				{
					// Leftover width is shared evenly. Example: usable width 300, row items 100
					// and 120: (300 - 220) / 2 = 40 each. The last item then fills to Width plus
					// the spacing, or minus it in right-to-left layout.
					var extraWidth = ((Width - SafeArea.HorizontalMargins) - currentX) / count;
					currentX = 0.0;
					for (var j = count - 1; j > -1; j--)
					{
						// i is the index of the last item placed, so i - j walks the current row
						// from its first item (j = count - 1) to its last (j = 0).
						var extraX = layoutableChildren[i - j].Width + extraWidth;
						if (j == count - 1)
						{
							extraX = extraX + SafeArea.Left;
							rectangles[i - j].Item1.SafeArea = new SafeArea(SafeArea.Left, 0, 0, 0);
						}
						else
						{
							rectangles[i - j].Item1.SafeArea = SafeArea.Empty;
						}
						if (j == 0)
						{
							extraX = IsRightToLeft ? Width - currentX - EmptyTileButton.ScaleDimension(AppConstants.StickyHeaderSpacing) : Width - currentX + EmptyTileButton.ScaleDimension(AppConstants.StickyHeaderSpacing);
						}
						extraX = EmptyTileButton.CalculateEvenValue(extraX);
						var rectBounds = GetBounds(currentX, layoutableChildren[i - j].Y, extraX, layoutableChildren[i - j].Height);
						rectBounds.X = width + rectBounds.X;
						layoutableChildren[i - j] = rectBounds;
						result.Add(new Tuple<SubSectionStickyHeaderControl, Xamarin.Forms.Rectangle>(rectangles[i - j].Item1, layoutableChildren[i - j]));
						currentX = currentX + extraX;
					}
					currentX = 0.0;
					row++;
					count = 0;
					layoutableChildren.Add(new Xamarin.Forms.Rectangle(width + currentX, y + SubSectionControlHeight * row, rectangle.Item2.Width,
						rectangle.Item2.Height));
					currentX = currentX + rectangle.Item2.Width;
					count++;
				}
				i++;
			}
			// Counts the unfinished last row; with an empty list row stays 0, SubSectionsHeight
			// becomes 0 and no bounds are returned.
			if (subSectionList.Count > 0)
				row++;
			SubSectionsHeight = row * SubSectionControlHeight;
			var lastRowExtraWidth = ((Width - SafeArea.HorizontalMargins) - currentX) / count;
			currentX = 0.0;
			for (var j = count - 1; j > -1; j--)
			{
				var lastRowExtraX = layoutableChildren[i - j].Width + lastRowExtraWidth;
				if (j == count - 1)
				{
					lastRowExtraX = lastRowExtraX + SafeArea.Left;
					rectangles[i - j].Item1.SafeArea = new SafeArea(SafeArea.Left, 0, 0, 0);
				}
				else
				{
					rectangles[i - j].Item1.SafeArea = SafeArea.Empty;
				}
				if (j == 0)
				{
					lastRowExtraX = IsRightToLeft ? Width - currentX - EmptyTileButton.ScaleDimension(AppConstants.StickyHeaderSpacing) : Width - currentX + EmptyTileButton.ScaleDimension(AppConstants.StickyHeaderSpacing);
				}
				lastRowExtraX = EmptyTileButton.CalculateEvenValue(lastRowExtraX);
				var rectBounds = GetBounds(currentX, layoutableChildren[i - j].Y, lastRowExtraX, layoutableChildren[i - j].Height);
				rectBounds.X = width + rectBounds.X;
				layoutableChildren[i - j] = rectBounds;
				result.Add(new Tuple<SubSectionStickyHeaderControl, Xamarin.Forms.Rectangle>(rectangles[i - j].Item1,
					layoutableChildren[i - j]));
				currentX = currentX + lastRowExtraX;
			}
			return result;
		}

		/// <summary>
		/// Inherited from the grandparent view, or SafeArea.Empty when there is no parent.
		/// </summary>
		public SafeArea SafeArea => ((VelbeVik.Base.GenericView.ContentView)Parent?.Parent)?.SafeArea ?? SafeArea.Empty;

		public void MakeDirtyControl()
		{
			MakeDirty();
		}
	}
}
