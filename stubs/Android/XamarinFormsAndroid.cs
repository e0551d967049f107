// Stand-in for Xamarin.Forms.Platform.Android (the MonoAndroid part of Xamarin.Forms 5): Forms.Init,
// FormsAppCompatActivity, ExportRendererAttribute, the renderer bases that 004's renderers derive from and
// ColorExtensions; only the members that 004 calls. Forms.Init gives Xamarin.Forms its platform services (the main
// looper as the main thread, timers, assemblies, named sizes), the device info and the system resources that
// `new Application` needs, and joins the ExportRenderer and Dependency attributes through Xamarin.Forms' registrar.
// The activity's platform shows the application's pages (it enables them, as their renderers do), so Xamarin.Forms sends
// a page's alerts and action sheets, and its PopupManager shows each as an Android AlertDialog whose tapped button is
// the answer.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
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
			// Every device is a phone here, unlike Xamarin.Forms, which sets Tablet when the
			// smallest screen width is 600 dp or more.
			Device.SetIdiom(TargetIdiom.Phone);
			DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
			Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
			IsInitialized = true;
		}

		private sealed class SystemResourcesProvider : ISystemResourcesProvider
		{
			/// <summary>
			/// An empty dictionary here, unlike Xamarin.Forms on Android, which fills it with the
			/// Device.Styles styles such as TitleStyle and BodyStyle, so a DynamicResource to one
			/// of their keys finds nothing.
			/// </summary>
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

			/// <summary>
			/// Always Light here, unlike Xamarin.Forms, which reads the night bits of the
			/// configuration's UI mode, so dark mode is never reported.
			/// </summary>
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

			/// <summary>
			/// Every name gives Color.Default here, unlike Xamarin.Forms on Android, which maps
			/// NamedPlatformColor names such as ColorAccent to the theme's colors.
			/// </summary>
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
		private Platform _platform;
		private bool _started;
		private bool _stopped;

		public static event BackButtonPressedEventHandler BackPressed;

		/// <summary>Raised when an activity loads its Xamarin.Forms application (after Application.Current is set).</summary>
		public static event Action<Xamarin.Forms.Application> ApplicationLoaded;

		protected void LoadApplication(Xamarin.Forms.Application application)
		{
			_application = application ?? throw new ArgumentNullException(nameof(application));
			Xamarin.Forms.Application.Current = application;
			_platform?.Dispose();
			_platform = new Platform(this, application);
			PopupManager.Subscribe(this);
			ApplicationLoaded?.Invoke(application);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			PopupManager.Unsubscribe(this);
			_platform?.Dispose();
			_platform = null;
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

	/// <summary>
	/// The pages that an activity shows, as its platform renders them: the application's main page and its modal pages,
	/// with the pages they hold (a navigation page's stack). A shown page is platform-enabled, as a page is once it has
	/// a renderer; Xamarin.Forms holds a page's alerts and action sheets until then. (004 names the type for `using
	/// static`; the members that it reads come from ColorExtensions.)
	/// </summary>
	public sealed class Platform : IDisposable
	{
		/// <summary>The activity that shows the page.</summary>
		internal static readonly BindableProperty PageContextProperty = BindableProperty.CreateAttached("PageContext", typeof(Context), typeof(Platform), null);

		private readonly Context _context;
		private readonly Xamarin.Forms.Application _application;
		private HashSet<Page> _shown = new HashSet<Page>();

		internal Platform(Context context, Xamarin.Forms.Application application)
		{
			_context = context;
			_application = application;
			_application.PropertyChanged += OnApplicationPropertyChanged;
			_application.DescendantAdded += OnDescendantChanged;
			_application.DescendantRemoved += OnDescendantChanged;
			_application.ModalPushed += OnModalChanged;
			_application.ModalPopped += OnModalChanged;
			Update();
		}

		public void Dispose()
		{
			_application.PropertyChanged -= OnApplicationPropertyChanged;
			_application.DescendantAdded -= OnDescendantChanged;
			_application.DescendantRemoved -= OnDescendantChanged;
			_application.ModalPushed -= OnModalChanged;
			_application.ModalPopped -= OnModalChanged;
			Show(new HashSet<Page>());
		}

		private void OnApplicationPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(Xamarin.Forms.Application.MainPage))
			{
				Update();
			}
		}

		private void OnDescendantChanged(object sender, ElementEventArgs e)
		{
			if (e.Element is Page)
			{
				Update();
			}
		}

		private void OnModalChanged(object sender, EventArgs e) => Update();

		private void Update()
		{
			var pages = new HashSet<Page>();
			Page main = _application.MainPage;
			if (main != null)
			{
				Collect(main, pages);
				foreach (Page modal in main.Navigation.ModalStack)
				{
					Collect(modal, pages);
				}
			}
			Show(pages);
		}

		private static void Collect(Page page, HashSet<Page> pages)
		{
			if (pages.Add(page))
			{
				foreach (Page child in ((IElementController)page).LogicalChildren.OfType<Page>())
				{
					Collect(child, pages);
				}
			}
		}

		private void Show(HashSet<Page> pages)
		{
			HashSet<Page> shown = _shown;
			_shown = pages;
			foreach (Page page in shown.Where(page => !pages.Contains(page)))
			{
				page.IsPlatformEnabled = false;
				page.ClearValue(PageContextProperty);
			}
			foreach (Page page in pages.Where(page => !shown.Contains(page)))
			{
				page.SetValue(PageContextProperty, _context);
				page.IsPlatformEnabled = true;
			}
		}
	}

	/// <summary>
	/// Shows the alerts and action sheets that the pages of an activity ask for (Xamarin.Forms sends them through its
	/// messaging center) as AlertDialogs: an alert's accept button is the positive one and its cancel button the
	/// negative one; an action sheet lists its buttons as items, its cancel button is the positive one and its
	/// destruction button the negative one. The tapped button sets the page's answer.
	/// </summary>
	internal sealed class PopupManager
	{
		private static readonly List<PopupManager> Subscriptions = new List<PopupManager>();

		private readonly global::Android.App.Activity _activity;

		private PopupManager(global::Android.App.Activity activity)
		{
			_activity = activity;
			MessagingCenter.Subscribe<Page, AlertArguments>(activity, Page.AlertSignalName, OnAlertRequested);
			MessagingCenter.Subscribe<Page, ActionSheetArguments>(activity, Page.ActionSheetSignalName, OnActionSheetRequested);
		}

		internal static void Subscribe(global::Android.App.Activity activity)
		{
			lock (Subscriptions)
			{
				if (Subscriptions.All(s => s._activity != activity))
				{
					Subscriptions.Add(new PopupManager(activity));
				}
			}
		}

		internal static void Unsubscribe(global::Android.App.Activity activity)
		{
			lock (Subscriptions)
			{
				foreach (PopupManager subscription in Subscriptions.Where(s => s._activity == activity).ToList())
				{
					MessagingCenter.Unsubscribe<Page, AlertArguments>(activity, Page.AlertSignalName);
					MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(activity, Page.ActionSheetSignalName);
					Subscriptions.Remove(subscription);
				}
			}
		}

		private void OnAlertRequested(Page sender, AlertArguments arguments)
		{
			if (!PageIsInThisContext(sender))
			{
				return;
			}
			var builder = new global::Android.App.AlertDialog.Builder(_activity);
			builder.SetTitle(arguments.Title);
			builder.SetMessage(arguments.Message);
			if (arguments.Accept != null)
			{
				builder.SetPositiveButton(arguments.Accept, (o, e) => arguments.SetResult(true));
			}
			// No cancel handler is set here, unlike Xamarin.Forms, which answers false when the
			// alert is dismissed without a button; in this stub such a dismissal sets no answer.
			builder.SetNegativeButton(arguments.Cancel, (o, e) => arguments.SetResult(false));
			builder.Create().Show();
		}

		private void OnActionSheetRequested(Page sender, ActionSheetArguments arguments)
		{
			if (!PageIsInThisContext(sender))
			{
				return;
			}
			var builder = new global::Android.App.AlertDialog.Builder(_activity);
			builder.SetTitle(arguments.Title);
			string[] items = arguments.Buttons.ToArray();
			builder.SetItems(items, (o, e) => arguments.Result.TrySetResult(items[e.Which]));
			if (arguments.Cancel != null)
			{
				builder.SetPositiveButton(arguments.Cancel, (o, e) => arguments.Result.TrySetResult(arguments.Cancel));
			}
			if (arguments.Destruction != null)
			{
				builder.SetNegativeButton(arguments.Destruction, (o, e) => arguments.Result.TrySetResult(arguments.Destruction));
			}
			// Again no cancel handler: Xamarin.Forms answers null when an action sheet is
			// dismissed without a tap, while this stub sets no result.
			builder.Create().Show();
		}

		private bool PageIsInThisContext(Page page) => page.IsPlatformEnabled && page.GetValue(Platform.PageContextProperty) == _activity;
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

		/// <summary>
		/// Only stored here, unlike Xamarin.Forms, where true makes SetElement add a packager that
		/// creates renderers for the element's children; no child renderers are made in this stub.
		/// </summary>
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
				// Text is copied only when the element changes, since this stub has no
				// OnElementPropertyChanged override, unlike Xamarin.Forms, which also follows
				// later Text, color and font changes.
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
				// The EditText stays empty here, unlike Xamarin.Forms, which shows the selected
				// item, or the title when none is selected.
				SetNativeControl(new global::Android.Widget.EditText(Context));
			}
		}

		/// <summary>
		/// Does nothing here, unlike Xamarin.Forms, which opens the dialog that lists the picker's
		/// items.
		/// </summary>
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
				// The ListView gets no adapter here, so it shows no rows, unlike Xamarin.Forms,
				// which fills it from the element's items.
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
				// The WebView loads nothing here, unlike Xamarin.Forms, which loads the element's
				// Source and follows its changes.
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
