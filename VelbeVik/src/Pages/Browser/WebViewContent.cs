/*
 * Hosts a web view of type TView under a toolbar of close, back, forward, share and open-external
 * buttons, plus an edit button for OfflineWebView only, and a progress bar with an address or
 * title label laid over it. Binding a BrowserPageViewModel makes the buttons walk the web view's
 * history and call the view model's share and external-browser commands, while binding a
 * MediaViewModel maps them to its document commands and feeds download progress into the bar.
 * Navigation and view-model events update the bar, label and source, and each view model's closing
 * event runs Cleanup to unhook them. OnGoodLayout uses one row on regular screens and up to two on
 * compact ones, giving the web view all remaining height.
 */
using System;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Base.ContextMenu;
using VelbeVik.Controls;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.Buttons;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.Other;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using Autofac;
using CommonServiceLocator;
using Xamarin.Forms;
using WebView = Xamarin.Forms.WebView;
#pragma warning disable 618

namespace VelbeVik.Pages.Browser
{
    public class WebViewContent<TView> : TileButtonBase2
        where TView : WebView, new()
    {
        /// <summary>
        /// Created in the constructor through TView's parameterless constructor and laid out below
        /// the toolbar only when shouldLayout is true.
        /// </summary>
        private readonly TView _webView;
        private readonly IconButton _closeButton;
        private readonly ExtendedLabel _lab;
        private readonly ConnectProgressBar _progress;
        private readonly IconButton _backButton;
        private readonly IconButton _forwardButton;
        /// <summary>
        /// These three fields get different icons depending on TView; for OfflineWebView,
        /// _forwardButton shows the mail icon and _shareButton the add-to-portfolio icon, and their
        /// commands come from the MediaViewModel.
        /// </summary>
        private readonly IconButton _openExternalButton;
        private readonly IconButton _shareButton;
        /// <summary>
        /// Stays null unless TView is OfflineWebView, and layout counts one extra slot only when it
        /// exists.
        /// </summary>
        private readonly IconButton _editButton;
        protected override bool IsDrawable => false; //We manage child views in onGoodLayout, so that we need to avoid drawing, to reduce visual artifacts

        /// <summary>
        /// Messenger callback registered in the constructor; it does nothing when the history has
        /// no forward entry.
        /// </summary>
        public void GoForward(IMessenger sender)
        {
            if (_webView.CanGoForward)
            {
                _webView.GoForward();
            }
        }

        public WebViewContent()
        {
            BackgroundColor = Colors.WebViewTopBarBackgroundColor();

            // The bar takes the toolbar colour so it blends in while idle.
            _progress = new WebViewProgressBar();
            
            _progress.BackgroundColor = BackgroundColor;
            Children.Add(_progress);

            _lab = new ExtendedLabel
            {
                AutomationId = "WebViewContentUrlLabel",
                TextColor = Colors.BaseTextColor(),
                BackgroundColor = Color.Transparent,
                FontStyle = FontStyleProvider.FSContextMenuItem,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                Text = string.Empty,
                Ellipsis = EllipsisMode.MultiLineEllipsis
            };
            Children.Add(_lab);

            _backButton = new IconButton
            {
                Icon = SvgImageProvider.SalesModeBackButtonIconSource,
                BackgroundColor = BackgroundColor
            };
            Children.Add(_backButton);

            // Compares the exact type argument, so a subclass of OfflineWebView takes the online
            // branch.
            if (typeof(TView) != typeof(OfflineWebView))
            {
                _forwardButton = new IconButton
                {
                    Icon = SvgImageProvider.ForwardButtonIconSource,
                    BackgroundColor = this.BackgroundColor
                };

                _openExternalButton = new IconButton
                {
                    Icon = SvgImageProvider.OpenInExternalBrowserButtonIconSource,
                    BackgroundColor = this.BackgroundColor
                };

                _shareButton = new IconButton
                {
                    Icon = SvgImageProvider.SendMailIconSource,
                    BackgroundColor = this.BackgroundColor
                };
            }
            else
            {
                _forwardButton = new IconButton
                {
                    Icon = SvgImageProvider.SendMailIconSource,
                    BackgroundColor = this.BackgroundColor
                };
                
                _openExternalButton = new IconButton
                {
                    Icon = SvgImageProvider.OpenInExternalAppButtonIconSource,
                    BackgroundColor = this.BackgroundColor
                };

                _shareButton = new IconButton
                {
                    Icon = SvgImageProvider.AddToPortfolioButtonIconSource,
                    BackgroundColor = BackgroundColor
                };

                _editButton = new IconButton
                {
                    Icon = SvgImageProvider.CreatePdfButtonIconSource,
                    BackgroundColor = BackgroundColor
                };
                Children.Add(_editButton);
            }
            Children.Add(_forwardButton);
            Children.Add(_openExternalButton);
            Children.Add(_shareButton);

            // Subscribing with this as the owner lets a FahrenheitReceived2 message step the web
            // view forward.
            var messenger = Resolver.Resolve<IMessenger>();
            messenger.Subscribe(this, MessageKeys.FahrenheitReceived2, GoForward);

            _webView = new TView {BackgroundColor = this.BackgroundColor };

            Children.Add(_webView);

            // Navigating puts the bar into indeterminate, animated mode; Navigated below sets it
            // full and stops it.
            _webView.Navigating += (sender, e) =>
            {
                _progress.Progress = 0;
                _progress.IsUnknown = true;
                _progress.IsActive = true;
            };
            _webView.Navigated += (sender, e) =>
            {
                _progress.Progress = 1;
                _progress.IsUnknown = false;
                _progress.IsActive = false;

                var context = BindingContext as BrowserPageViewModel;
                if (context != null)
                {
                    // Storing the loaded URL in LabelAddress means the open-external button, which
                    // passes LabelAddress, opens the page actually reached rather than the one
                    // requested.
                    context.LabelAddress = e.Url;
                }

                // CanGoBack and CanGoForward change after each navigation, so the commands
                // re-query them here to update the buttons' enabled state.
                _backButton.Command?.ChangeCanExecute();
                _forwardButton.Command?.ChangeCanExecute();
            };

            _closeButton = new IconButton
            {
                Icon = SvgImageProvider.CloseButtonIconSource,
                BackgroundColor = BackgroundColor,
                IsEnabled = true
            };
            Children.Add(_closeButton);

            // The bar animates from creation until the first Navigated event or download-progress
            // update.
            _progress.IsActive = true;
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            var x = 0d;
            var y = 0d;
            
            //Check WIndow size before maing calculation
            if (double.IsPositiveInfinity(width) || double.IsPositiveInfinity(height))
            {
                throw new Exception("width or height is infinity");
            }
            
            // On iOS the toolbar starts 22 units down, and the web view below shifts by the same
            // amount.
            if (Device.RuntimePlatform == Device.iOS)
            {
                y += 22;
            }
            
            if(!AppConstants.IsCompact)
            {
                _closeButton.Layout(GetBounds(x, y, AppConstants.ButtonSize, AppConstants.ButtonSize));
                x += AppConstants.ButtonSize;

                // Slots besides the stretching area: close, forward, share and open-external
                // always, back only when it has a command, plus edit if present.
                var buttonNumber = _backButton.Command != null ? 5 : 4;
                if(_editButton != null)
                {
                    buttonNumber++;
                }

                // Worked example: width 800, ButtonSize 50, a back command and an edit button give
                // 6 slots and buttonsWidth 500; close at 0, bar and label from 50 to 550, then
                // back 550, forward 600, edit 650, share 700, open-external 750.
                var buttonsWidth = width - AppConstants.ButtonSize * buttonNumber;
                _progress.Layout(GetBounds(x, y, buttonsWidth, AppConstants.ButtonSize));

                var textSize = _lab.MeasureText(buttonsWidth - 2 * AppConstants.StandardSpace, AppConstants.ButtonSize - AppConstants.StandardSpace);
                _lab.Layout(GetBounds(x + AppConstants.StandardSpace, y + (AppConstants.ButtonSize - textSize.Height) / 2, textSize.Width, textSize.Height));

                x += buttonsWidth;
                if (_backButton.Command != null)
                {
                    _backButton.Layout(GetBounds(x, y, AppConstants.ButtonSize, AppConstants.ButtonSize));
                    x += AppConstants.ButtonSize;
                }
                else
                {
                    // Without a back command the button is parked as a 1×1 box off the top-left
                    // corner instead of taking a slot.
                    _backButton.Layout(GetBounds(-10, -10, 1, 1));
                }

                _forwardButton.Layout(GetBounds(x, y, AppConstants.ButtonSize, AppConstants.ButtonSize));
                x += AppConstants.ButtonSize;
                if(_editButton != null)
                {
                    _editButton.Layout(GetBounds(x, y, AppConstants.ButtonSize, AppConstants.ButtonSize));
                    x += AppConstants.ButtonSize;
                }
                _shareButton.Layout(GetBounds(x, y, AppConstants.ButtonSize, AppConstants.ButtonSize));
                x += AppConstants.ButtonSize;
                _openExternalButton.Layout(GetBounds(x, y, AppConstants.ButtonSize, AppConstants.ButtonSize));

                // The single toolbar row is ButtonSize tall, so the web view starts one button
                // height lower.
                y += AppConstants.ButtonSize;
            }
            else
            {
                // First Line Placement
                var buttonNumber = _backButton.Command != null ? 5 : 4;
                if (_editButton != null)
                {
                    buttonNumber++;
                }

                double calculatedButtonsSize;
                double calculatedButtonsHeight;
                if (AppConstants.IsPortrait)
                {
                    // In compact portrait all buttons share the width equally, e.g. width 360 with
                    // 6 slots gives 60 each, and the bar and label move to a second row.
                    calculatedButtonsSize = (width / buttonNumber);
                    calculatedButtonsHeight = AppConstants.ButtonSize;
                }
                else
                {
                    // In compact landscape buttons keep their square ButtonSize and the bar and
                    // label fill the gap between forward and share in the same row.
                    calculatedButtonsSize = calculatedButtonsHeight = AppConstants.ButtonSize;
                }


                _closeButton.Layout(GetBounds(x, y, calculatedButtonsSize, calculatedButtonsHeight));
                x += calculatedButtonsSize;

                if (_backButton.Command != null)
                {
                    _backButton.Layout(GetBounds(x, y, calculatedButtonsSize, calculatedButtonsHeight));
                    x += calculatedButtonsSize;
                }

                // Compact order is close, back, edit, forward, share, open-external, unlike the
                // regular layout where edit follows forward.
                if (_editButton != null)
                {
                    _editButton.Layout(GetBounds(x, y, calculatedButtonsSize, calculatedButtonsHeight));
                    x += calculatedButtonsSize;
                }

                _forwardButton.Layout(GetBounds(x, y, calculatedButtonsSize, calculatedButtonsHeight));
                x += calculatedButtonsSize;

                if (!AppConstants.IsPortrait)
                {
                    // E.g. width 700, ButtonSize 50 and 5 slots leave 450 for the bar and label.
                    var remainingWidth = (width - buttonNumber * calculatedButtonsSize);

                    if (shouldLayout)
                    {
                        _progress.Layout(GetBounds(x, y, remainingWidth, calculatedButtonsHeight));
                        // Subtracting 4 leaves 2 units of padding above and below the label, which
                        // is then centred vertically in the row.
                        var textSize = _lab.MeasureText(remainingWidth - 2 * AppConstants.StandardSpace, calculatedButtonsHeight - 4);
                        _lab.Layout(GetBounds(x + AppConstants.StandardSpace, y + (calculatedButtonsHeight - textSize.Height) / 2, textSize.Width, textSize.Height));
                    }
                    x += remainingWidth;
                }

                _shareButton.Layout(GetBounds(x, y, calculatedButtonsSize, calculatedButtonsHeight));
                x += calculatedButtonsSize;
                _openExternalButton.Layout(GetBounds(x, y, calculatedButtonsSize, calculatedButtonsHeight));

                // Second Line Placement
                if (AppConstants.IsPortrait)
                {
                    // The second row starts below the buttons, and the increment after this block
                    // moves the web view below it, so compact portrait uses two rows and landscape
                    // one.
                    y += calculatedButtonsHeight;

                    if (shouldLayout)
                    {
                        _progress.Layout(GetBounds(0, y, width, calculatedButtonsHeight));
                        _lab.Layout(GetBounds(AppConstants.StandardSpace, y + 2, width - 2 * AppConstants.StandardSpace, calculatedButtonsHeight - 4));
                    }
                }
                
                y += calculatedButtonsHeight;
            }
            if (shouldLayout)
            {
                // Takes all the height left below the toolbar.
                _webView.Layout(GetBounds(0, y, width, height - y));
            }

            // Reports the full given size, so the control never asks for more or less room than it
            // is offered.
            return new Size(width, height);

        }

        protected override void OnBindingContextChanged()
        {
            var context = BindingContext as BrowserPageViewModel;
            if (context != null)
            {
                // Close returns through the page's GoBackCommand, while back and forward move
                // within the web view's own history, their can-execute tied to CanGoBack and
                // CanGoForward.
                _closeButton.Command = context.GoBackCommand;
                _backButton.Command = new DelegateCommand(() =>
                {
                    if (_webView.CanGoBack)
                    {
                        _webView.GoBack();
                    }
                }, () => _webView.CanGoBack);
                _forwardButton.Command = new DelegateCommand(() =>
                {
                    if (_webView.CanGoForward)
                    {
                        _webView.GoForward();
                    }
                }, () => _webView.CanGoForward);

                // Share passes the requested Address, whereas open-external passes LabelAddress,
                // the last URL reported by Navigated.
                _shareButton.Command = new DelegateCommand(() => { context.ShareCommand.Execute(context.Address); });
                _openExternalButton.Command = new DelegateCommand(() => { context.OpenExternalBrowserCommand.Execute(context.LabelAddress); });
                // These subscriptions are removed in Cleanup when the view model raises OnClosing.
                context.AddressChanged += Context_AddressChanged;
                context.LabelAddressChanged += Context_LabelAddressChanged;
                context.OnClosing += Cleanup;
            }
            else
            {
                var mediaContext = BindingContext as MediaViewModel;
                if (mediaContext != null)
                {
                    // A media binding starts the bar in indeterminate mode until
                    // DocumentSourceChanged or a progress update arrives.
                    _progress.IsUnknown = true;
                    _progress.IsActive = true;
                    _closeButton.Command = mediaContext.CloseCommand;
                    // A null back command drops the back slot from the layout counts.
                    _backButton.Command = null;
                    _openExternalButton.Command = mediaContext.OpenInExternalCommand;
                    _forwardButton.Command = mediaContext.SendEmailCommand;
                    _shareButton.Command = mediaContext.AddCommand;
                    // _editButton exists only when TView is OfflineWebView, so this branch relies
                    // on that type argument.
                    _editButton.Command = mediaContext.EditCommand;

                    mediaContext.DocumentSourceChanged += MediaContext_DocumentSourceChanged;
                    mediaContext.DocumentDownloadProgressChanged += MediaContext_DocumentDownloadProgressChanged;
                    mediaContext.Closing += Cleanup;
                }
            }
        }

        /// <summary>
        /// Stops the bar's animation and detaches every handler added in OnBindingContextChanged
        /// for whichever view model is still the BindingContext, including itself, so later closing
        /// events no longer reach it.
        /// </summary>
        private void Cleanup(object sender, EventArgs e)
        {
            _progress.CancelAnimation();
            var context = BindingContext as BrowserPageViewModel;
            if (context != null)
            {
                context.AddressChanged -= Context_AddressChanged;
                context.LabelAddressChanged -= Context_LabelAddressChanged;
                context.OnClosing -= Cleanup;
            }

            var mediaContext = BindingContext as MediaViewModel;
            if (mediaContext != null)
            {
                mediaContext.DocumentSourceChanged -= MediaContext_DocumentSourceChanged;
                mediaContext.DocumentDownloadProgressChanged -= MediaContext_DocumentDownloadProgressChanged;
                mediaContext.Closing -= Cleanup;
            }
        }

        private void MediaContext_DocumentDownloadProgressChanged(object sender, EventArgs e)
        {
            var context = BindingContext as MediaViewModel;
            if (context == null)
            {
                return;
            }

            // Progress is treated as a fraction: 1.3 stops the bar and shows 1, 0 keeps it active
            // and indeterminate, and -0.2 keeps it active but determinate at 0, since only exactly
            // 0 counts as unknown.
            _progress.IsActive = context.DownloadInformation.Progress < 1;
            _progress.IsUnknown = context.DownloadInformation.Progress == 0;
            var value = context.DownloadInformation.Progress;
            if (value > 1)
            {
                value = 1;
            }
            else if (value < 0)
            {
                value = 0;
            }
            _progress.Progress = value;
        }

        private void MediaContext_DocumentSourceChanged(object sender, EventArgs e)
        {
            var context = BindingContext as MediaViewModel;
            if (context != null)
            {
                _lab.Text = context.Title;
                // Unlike the address handlers, this sets the label and source on the calling
                // thread.
                _webView.Source = context.DocumentSource;
                _progress.IsUnknown = false;
            }
        }

        /// <summary>
        /// Posts to the main thread, shows the address in the label, loads it into the web view
        /// through the string-to-WebViewSource conversion and then relays out.
        /// </summary>
        private void Context_AddressChanged(object sender, EventArgs e)
        {
            var context = BindingContext as BrowserPageViewModel;
            if (context != null && context.Address != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    _lab.Text = context.Address;
                    _webView.Source = context.Address;

                    MakeDirty();

                    ForceLayout();
                });
            }
        }

        /// <summary>
        /// Runs only when Address is non-null, though the text shown is LabelAddress; no navigation
        /// happens here, only the label and layout change.
        /// </summary>
        private void Context_LabelAddressChanged(object sender, EventArgs e)
        {
            var context = BindingContext as BrowserPageViewModel;
            if (context != null && context.Address != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    _lab.Text = context.LabelAddress;
                    MakeDirty();

                    ForceLayout();
                });
            }
        }
    }
}
