// Stand-in for Xamarin.Forms.Platform.Android (the MonoAndroid part of Xamarin.Forms 5): Forms.Init,
// FormsAppCompatActivity, ExportRendererAttribute, the renderer bases that 004's renderers derive from and
// ColorExtensions; only the members that 004 calls. Forms.Init gives Xamarin.Forms its platform services (the main
// looper as the main thread, timers, assemblies, named sizes), the device info and the system resources that
// `new Application` needs, and joins the ExportRenderer and Dependency attributes through Xamarin.Forms' registrar.
using System;
using System.ComponentModel;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Stubs.Android;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;

namespace Xamarin.Forms
{
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class ExportRendererAttribute : HandlerAttribute
	{
		public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
		{
		}
	}

	public static class Forms
	{
		public static bool IsInitialized { get; private set; }

		public static Context Context { get; private set; }

		public static void Init(Context activity, Bundle bundle)
		{
			Context = activity;
			if (IsInitialized)
			{
				return;
			}
			if (SynchronizationContext.Current == null && !Looper.MainLooper.IsCurrentThread)
			{
				Looper.PrepareMainLooper();
			}
			Device.PlatformServices = new AndroidPlatformServices();
			Device.Info = new AndroidDeviceInfo();
			Device.SetIdiom(TargetIdiom.Phone);
			DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
			Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
			IsInitialized = true;
		}

		private sealed class SystemResourcesProvider : ISystemResourcesProvider
		{
			public IResourceDictionary GetSystemResources() => new ResourceDictionary();
		}

		private sealed class AndroidDeviceInfo : DeviceInfo
		{
			public override Size PixelScreenSize => new Size(AndroidSystem.WidthPixels, AndroidSystem.HeightPixels);

			public override Size ScaledScreenSize => new Size(AndroidSystem.WidthPixels / ScalingFactor, AndroidSystem.HeightPixels / ScalingFactor);

			public override double ScalingFactor => AndroidSystem.Density;
		}

		private sealed class AndroidPlatformServices : IPlatformServices
		{
			private static readonly HttpClient Http = new HttpClient();

			public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;

			public OSAppTheme RequestedTheme => OSAppTheme.Light;

			public string RuntimePlatform => Device.Android;

			public void BeginInvokeOnMainThread(Action action) => Looper.MainLooper.Post(action);

			public Ticker CreateTicker() => new LooperTicker();

			public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

			public string GetHash(string input) => GetMD5Hash(input);

			public string GetMD5Hash(string input)
			{
				using (MD5 md5 = MD5.Create())
				{
					byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
					var builder = new StringBuilder();
					foreach (byte b in hash)
					{
						builder.Append(b.ToString("x2"));
					}
					return builder.ToString();
				}
			}

			/// <summary>The sizes, in sp, that Xamarin.Forms gives the named sizes on Android.</summary>
			public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
			{
				switch (size)
				{
					case NamedSize.Micro: return 10;
					case NamedSize.Small: return 14;
					case NamedSize.Medium: return 17;
					case NamedSize.Large: return 22;
					case NamedSize.Body: return 16;
					case NamedSize.Caption: return 12;
					case NamedSize.Header: return 96;
					case NamedSize.Title: return 24;
					case NamedSize.Subtitle: return 16;
					default: return 14;
				}
			}

			public Color GetNamedColor(string name) => Color.Default;

			public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Http.GetStreamAsync(uri, cancellationToken);

			public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStorage(Path.Combine(AndroidSystem.DataDir, "files"));

			public void OpenUriAction(Uri uri) => AndroidSystem.StartActivity(new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(uri.ToString())));

			/// <summary>Runs the callback on the main looper every interval while it returns true.</summary>
			public void StartTimer(TimeSpan interval, Func<bool> callback)
			{
				Timer timer = null;
				timer = new Timer(_ => Looper.MainLooper.Post(() =>
				{
					if (!callback())
					{
						timer.Dispose();
					}
				}), null, interval, interval);
			}

			public void QuitApplication()
			{
				AndroidSystem.CurrentActivity?.Finish();
				Looper.MainLooper.Quit();
			}

			/// <summary>No native view measures itself: views ask for no room of their own.</summary>
			public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));
		}

		/// <summary>Animation frames every 16 ms on the main looper.</summary>
		private sealed class LooperTicker : Ticker
		{
			private Timer _timer;

			protected override void EnableTimer()
			{
				_timer = new Timer(_ => Looper.MainLooper.Post(() => SendSignals()), null, 16, 16);
			}

			protected override void DisableTimer()
			{
				_timer?.Dispose();
				_timer = null;
			}
		}

		private sealed class FolderStorage : IIsolatedStorageFile
		{
			private readonly string _root;

			public FolderStorage(string root)
			{
				_root = root;
				Directory.CreateDirectory(root);
			}

			private string Full(string path) => Path.Combine(_root, path);

			public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

			public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

			public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

			public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

			public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(File.Open(Full(path), mode, access));

			public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(File.Open(Full(path), mode, access, share));
		}
	}
}

namespace Xamarin.Forms.Platform.Android
{
	public delegate bool BackButtonPressedEventHandler(object sender, EventArgs e);

	public class FormsAppCompatActivity : global::Android.App.Activity
	{
		private Xamarin.Forms.Application _application;
		private bool _started;
		private bool _stopped;

		public static event BackButtonPressedEventHandler BackPressed;

		/// <summary>Raised when an activity loads its Xamarin.Forms application (after Application.Current is set).</summary>
		public static event Action<Xamarin.Forms.Application> ApplicationLoaded;

		protected void LoadApplication(Xamarin.Forms.Application application)
		{
			_application = application ?? throw new ArgumentNullException(nameof(application));
			Xamarin.Forms.Application.Current = application;
			ApplicationLoaded?.Invoke(application);
		}

		/// <summary>Sends the first start to the application, or its resume after a stop.</summary>
		protected override void OnStart()
		{
			base.OnStart();
			if (!_started)
			{
				_started = true;
				_application?.SendStart();
			}
			else if (_stopped)
			{
				_application?.SendResume();
			}
			_stopped = false;
		}

		protected override void OnStop()
		{
			base.OnStop();
			_stopped = true;
			_application?.SendSleep();
		}

		/// <summary>A handler of BackPressed that returns true takes the press; else the page, else the activity finishes.</summary>
		public override void OnBackPressed()
		{
			if (BackPressed != null && BackPressed(this, EventArgs.Empty))
			{
				return;
			}
			if (_application?.MainPage?.SendBackButtonPressed() == true)
			{
				return;
			}
			base.OnBackPressed();
		}
	}

	public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
	{
		public ElementChangedEventArgs(TElement oldElement, TElement newElement)
		{
			OldElement = oldElement;
			NewElement = newElement;
		}

		public TElement OldElement { get; }

		public TElement NewElement { get; }
	}

	public class VisualElementChangedEventArgs : ElementChangedEventArgs<VisualElement>
	{
		public VisualElementChangedEventArgs(VisualElement oldElement, VisualElement newElement) : base(oldElement, newElement)
		{
		}
	}

	public interface IPickerRenderer
	{
		void OnClick();
	}

	/// <summary>For `using static`; the members that 004 reads come from ColorExtensions.</summary>
	public static class Platform
	{
	}

	public static class ColorExtensions
	{
		public static global::Android.Graphics.Color ToAndroid(this Color color) =>
			new global::Android.Graphics.Color((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));
	}

	public class VisualElementRenderer<TElement> : global::Android.Views.ViewGroup where TElement : VisualElement
	{
		protected VisualElementRenderer()
		{
		}

		protected VisualElementRenderer(Context context) : base(context)
		{
		}

		public TElement Element { get; private set; }

		protected bool AutoPackage { get; set; } = true;

		public bool InputTransparent { get; set; }

		/// <summary>Attaches the renderer to its element, as the platform does when it shows the element.</summary>
		public void SetElement(TElement element)
		{
			TElement old = Element;
			if (old != null)
			{
				old.PropertyChanged -= OnElementPropertyChanged;
			}
			Element = element;
			if (element != null)
			{
				element.PropertyChanged += OnElementPropertyChanged;
			}
			OnElementChanged(new ElementChangedEventArgs<TElement>(old, element));
		}

		protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
		{
		}

		protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && Element != null)
			{
				Element.PropertyChanged -= OnElementPropertyChanged;
			}
			base.Dispose(disposing);
		}
	}

	public class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
	{
		protected ViewRenderer()
		{
		}

		protected ViewRenderer(Context context) : base(context)
		{
		}

		public TNativeView Control { get; private set; }

		protected void SetNativeControl(TNativeView control)
		{
			Control = control;
			AddView(control);
		}
	}

	public class ViewRenderer : ViewRenderer<View, AView>
	{
		protected ViewRenderer()
		{
		}

		protected ViewRenderer(Context context) : base(context)
		{
		}
	}

	public class LabelRenderer : ViewRenderer<Label, global::Android.Widget.TextView>
	{
		public LabelRenderer(Context context) : base(context)
		{
		}

		protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
		{
			base.OnElementChanged(e);
			if (e.NewElement != null && Control == null)
			{
				SetNativeControl(new global::Android.Widget.TextView(Context));
			}
			if (e.NewElement != null)
			{
				Control.Text = e.NewElement.Text;
			}
		}
	}

	public class PickerRenderer : ViewRenderer<Picker, global::Android.Widget.EditText>, IPickerRenderer
	{
		public PickerRenderer(Context context) : base(context)
		{
		}

		protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
		{
			base.OnElementChanged(e);
			if (e.NewElement != null && Control == null)
			{
				SetNativeControl(new global::Android.Widget.EditText(Context));
			}
		}

		void IPickerRenderer.OnClick()
		{
		}

		protected override void OnDetachedFromWindow() => base.OnDetachedFromWindow();
	}

	public class ListViewRenderer : ViewRenderer<ListView, global::Android.Widget.ListView>
	{
		protected ListViewRenderer()
		{
		}

		public ListViewRenderer(Context context) : base(context)
		{
		}

		protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
		{
			base.OnElementChanged(e);
			if (e.NewElement != null && Control == null)
			{
				SetNativeControl(new global::Android.Widget.ListView(Context));
			}
		}
	}

	public class WebViewRenderer : ViewRenderer<WebView, global::Android.Webkit.WebView>
	{
		public WebViewRenderer(Context context) : base(context)
		{
		}

		protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
		{
			base.OnElementChanged(e);
			if (e.NewElement != null && Control == null)
			{
				SetNativeControl(new global::Android.Webkit.WebView(Context));
			}
		}
	}

	public class ScrollViewRenderer : global::Android.Widget.ScrollView
	{
		public ScrollViewRenderer(Context context) : base(context)
		{
		}

		public VisualElement Element { get; private set; }

		public void SetElement(VisualElement element)
		{
			VisualElement old = Element;
			Element = element;
			OnElementChanged(new VisualElementChangedEventArgs(old, element));
		}

		protected virtual void OnElementChanged(VisualElementChangedEventArgs e)
		{
		}
	}
}
