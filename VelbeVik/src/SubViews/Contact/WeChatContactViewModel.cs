/*
 * Shares one of two bundled WeChat QR code images through an external app. Each command copies its
 * embedded resource from the assembly that holds AppConstants into a fixed file in the partial
 * download folder, replacing any earlier copy. It then asks the opener to share that file as a
 * PNG.
 */
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Services.FileSystem;
using VelbeVik.Services.Share;
using VelbeVik.Services.Utilities;
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Contact
{
    public class WeChatContactViewModel : ViewModelBase
    {
        readonly IExternalAppOpener _externalAppOpener;
        readonly IFileSystem _fileSystem;
        readonly Assembly _assembly = typeof(AppConstants).GetTypeInfo().Assembly;
        readonly IPathManager _pathManager;

        public WeChatContactViewModel(IExternalAppOpener externalAppOpener, IPathManager pathManager, IFileSystem fileSystem)
        {
            _externalAppOpener = externalAppOpener;
            _pathManager = pathManager;
            _fileSystem = fileSystem;

            // The two commands differ only in the resource name passed to ShareQrCodeAction.
            ShareQrCodeCommand = new DelegateCommand(async () => { await ShareQrCodeAction("wechat_qrcode.png"); });
            ShareQrCode2Command = new DelegateCommand(async () => { await ShareQrCodeAction("wechat_qrcode2.png"); });
        }

        public DelegateCommand ShareQrCodeCommand { get; set; }
        public DelegateCommand ShareQrCode2Command { get; set; }

        async Task ShareQrCodeAction(string weChatQrCode)
        {
            // Both commands write to the same file name, so each share overwrites the image
            // written by the previous one.
            var shareImagePath = Path.Combine(_pathManager.GetPartialDownloadPath(), "velbevik_shareqrcode.png");
            if (_fileSystem.FileExists(shareImagePath))
            {
                _fileSystem.DeleteFile(shareImagePath);
            }

            using (Stream pictureStream = _assembly.GetManifestResourceStream(weChatQrCode))
            {
                using (Stream fileStream = _fileSystem.CreateFile(shareImagePath))
                {
                    // When the resource name is not found the stream is null, so the file is left
                    // empty yet is still shared below.
                    if (pictureStream != null)
                    {
                        await pictureStream.CopyToAsync(fileStream);
                    }
                }
            }

            // Runs after both streams are disposed, so the copied bytes are written out before the
            // file is handed over.
            await _externalAppOpener.OpenFile(shareImagePath, "image/png", ActionType.Share);
        }
    }
}
