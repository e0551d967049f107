/*
 * Content of the sub-product detail page: a header above a multi-column stack of attribute group
 * buttons, both added to the base scroller. On each binding the product name goes to the header
 * and the attribute grid is rebuilt from the view model's groups.
 */
using VelbeVik.Base.GenericView;
using VelbeVik.SubViews.Base;
using System.Collections.Generic;
using Autofac;
using VelbeVik.Base;
using static VelbeVik.Utilities.Extensions;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Products.SubProduct
{
	public class SubProductDetailView : BindableContextBase<SubProductDetailViewModel>
	{
		
		private SubProductDetailHeader _header;
		
		private MultiStackLayout _multiStackLayout;

		protected override void AddContent()
		{
			_header = new SubProductDetailHeader();
			ScrollerStackBase.Children.Add(_header);
			// Compact columns of width 450 with content-margin spacing hold the attribute group
			// buttons.
			_multiStackLayout = new MultiStackLayout
			{
				SectionTopMargin = AppConstants.StandardSpace * 2,
				ColumnSpacing = AppConstants.ContentMargin,
				BottomMargin = AppConstants.ContentMargin,
				ColumnWidth = 450,
				CompactLayout = true
			};
			ScrollerStackBase.Children.Add(_multiStackLayout);
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			if (!(BindingContext is SubProductDetailViewModel context))
			{
				return;
			}
			_header.ProductTitle = context.DisplayName;
			CreateAttributeGrid(context.AttribGroups);
		}

		/// <summary>
		/// Rebuilds the grid, adding one button per group item with that item as its binding
		/// context.
		/// </summary>
		private void CreateAttributeGrid(IEnumerable<SubProductDetailGroupViewItem> viewItems)
		{
			_multiStackLayout.ClearAllViews();
			foreach (var item in viewItems)
			{
				var button = new SubProductDetailAttribGroupButton
				{
					BindingContext = item
				};
				_multiStackLayout.Children.Add(button);
			}
		}
	}
}
