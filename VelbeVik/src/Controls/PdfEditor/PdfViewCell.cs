/*
 * List cell that renders either a create-document entry or a local document through one
 * AZViewCellButton, switching text, icon and command according to the binding context's type.
 * Cells built with a view model run its SelectPdfCommand with the document most recently bound.
 */
using System;

using VelbeVik.Base.GenericCell;
using VelbeVik.Controls.AZView;
using VelbeVik.SubViews.PdfEditor;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Icons;

using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;

using VelbeVik.Services.Document;
using VelbeVik.Services.Utilities;
using VelbeVik.Utilities.Image;

using Xamarin.Forms;

namespace VelbeVik.Controls.PdfEditor
{
	public class PdfViewCell : ViewCellBase
	{
		private readonly IIconProvider _iconProvider;

		private readonly AZViewCellButton _button;

		private LocalDocumentBO _localDocument;

		private DelegateCommand _selectCommand;

		public PdfViewCell()
		{
			_iconProvider = Resolver.Resolve<IIconProvider>();

			_button = new AZViewCellButton
			{
				Icon = SvgImageProvider.DocumentAvailableOfflineIconSource,
				BackgroundColor = Colors.ControlsBackgroundColor()
			};
			viewButton = _button;

			View = viewButton;
		}

		/// <summary>
		/// Only this constructor creates _selectCommand; with the parameterless one, document rows
		/// get a null command.
		/// </summary>
		public PdfViewCell(PdfListViewModel viewModel) : this()
		{
			_selectCommand = new DelegateCommand(() =>
			{
				// The lambda reads _localDocument when it runs, so it passes the document bound at
				// that time, not the one bound at construction.
				viewModel.SelectPdfCommand.Execute(_localDocument);
			});
			_button.Command = _selectCommand;
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			if (BindingContext is AddNewDocumentItem context)
			{
				ContextAsNewDocumentItem(context);
				return;
			}

			// The tuple carries the document and the background colour for its row. Any other
			// context leaves the cell showing what it showed before.
			if (BindingContext is Tuple<LocalDocumentBO, Color> context2)
			{
				ContextAsLocalDocument(context2.Item1, context2.Item2);
				return;
			}
		}

		private void ContextAsNewDocumentItem(AddNewDocumentItem item)
		{
			_button.Text = item.Title;
			// This replaces the select command set in the view-model constructor, and a later
			// document binding puts it back.
			_button.Command = item.AddNewDocumentCommand;
			_button.Icon = SvgImageProvider.CreatePdfIconSource;
		}

		private void ContextAsLocalDocument(LocalDocumentBO bo, Color color)
		{
			_localDocument = bo;
			_button.Command = _selectCommand;
			_button.Text = bo.Name;
			_button.BackgroundColor = color;
			// The icon comes from the resolved IIconProvider for this document and replaces the
			// offline icon set in the constructor.
			_button.Icon = _iconProvider.GetIcon(bo);
		}
	}
}
