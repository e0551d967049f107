/*
 * Wraps one partner record for display together with the commands a partner cell binds to. The
 * constructor wires only the open-URL command; PartnersViewModel assigns the call, email and map
 * commands when it builds each item, and the logo image is created lazily on first request.
 */
using System;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Navigator;
using VelbeVik.Services.Utilities;
using Xamarin.Forms;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.Partners;

namespace VelbeVik.SubViews.Products.Partners
{
  public class PartnerViewItem
  {
    private readonly INavigator _navigator;
    private ImageSource _imageSource;
    public DelegateCommand CallDelegateCommand;
    public DelegateCommand SendEmailDelegateCommand;

    public PartnerViewItem(Partner item, INavigator navigator)
    {
      _navigator = navigator;
      Item = item;
      OpenUrlCommand = new DelegateCommand(OpenUrlAction);
    }

    public Partner Item { get; }

    public DelegateCommand ShowMapCommand { get; set; }
    public DelegateCommand OpenUrlCommand { get; set; }

    public ImageProxy Icon { get; set; }

    public bool IsExpanded { get; set; }

    private void OpenUrlAction()
    {
      // Does nothing when the partner or its Www value is null.
      if (Item?.Www != null)
      {
        _navigator.ShowBrowser(Item.Www, true);
      }
    }

    /// <summary>
    /// Returns the cached source once one exists; otherwise parses Logo as an absolute URI and
    /// caches the result. A null or unparsable Logo returns null and caches nothing, so every later
    /// call parses it again.
    /// </summary>
    public ImageSource GetImageSource()
    {
      if (_imageSource != null)
      {
        return _imageSource;
      }
      if (!Uri.TryCreate(Item.Logo, UriKind.Absolute, out var uri))
      {
        return null;
      }
      _imageSource = ImageSource.FromUri(uri);
      return _imageSource;
    }
  }
}
