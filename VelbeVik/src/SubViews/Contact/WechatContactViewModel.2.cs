/*
 * Backs the WeChat contact view with one share command. The command writes an embedded QR code
 * image to the download folder and hands that file to an external app for sending. The services it
 * uses are resolved once in the constructor and reused on each run.
 */
using System;
using System.Reflection;
using System.IO;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Services.FileSystem;
using VelbeVik.Services.Share;
using VelbeVik.Utilities;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;

namespace VelbeVik.SubViews.Contact
{
    /// <inheritdoc/>
    internal class WechatContactViewModel : ViewModelBase
    {
        /// <summary>Opens files in external apps for sharing</summary>
        private readonly IExternalAppOpener _externalAppOpener;
        /// <summary>Provides the paths used on the file system</summary>
        private readonly IPathManager _pathManager;
        /// <summary>Performs file system operations</summary>
        private readonly IFileSystem _fileSystem;

        /// <summary>Execute Share of Image with external apps</summary>
        public DelegateCommand ShareQrCodeCommand { get; set; }

        /// <summary>Assembly holding the embedded image resources</summary>
        private readonly Assembly _assembly = typeof(AppConstants).GetTypeInfo().Assembly;

        /// <inheritdoc/>
        public WechatContactViewModel()
        {
            _externalAppOpener = Resolver.Resolve<IExternalAppOpener>();
            _pathManager = Resolver.Resolve<IPathManager>();
            _fileSystem = Resolver.Resolve<IFileSystem>();

            // The predicate always returns true, so this command never reports itself as unable to
            // run.
            ShareQrCodeCommand = new DelegateCommand(async () =>
            {
                const string fileName = "VelbeVik We Chat QR share.png";
                // The file name is fixed, so each share writes to the same path, and any existing
                // file is deleted first.
                var shareImagePath = Path.Combine(_pathManager.GetPartialDownloadPath(), fileName);
                if (_fileSystem.FileExists(shareImagePath))
                {
                    _fileSystem.DeleteFile(shareImagePath);
                }

                // Both streams are disposed at the end of this block, so the file is fully written
                // and closed before the external app is asked to open it.
                using (Stream pict = _assembly.GetManifestResourceStream("wechat_qrcode.png"))
                using (Stream fileStream = _fileSystem.CreateFile(shareImagePath))
                {
                    await pict.CopyToAsync(fileStream);
                }

                await _externalAppOpener.OpenFile(shareImagePath, "image/png", ActionType.ACTIONSEND);
            },
            () => true);
        }
    }
}
