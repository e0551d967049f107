// Stand-in for Android.OS of Mono.Android (Bundle, Build, Handler, Looper, Message) and Android.Runtime.
// The main Looper is a real message loop on the thread that prepares it; it is also the SynchronizationContext of
// that thread, so awaits in activity code come back to it, and Xamarin.Forms' BeginInvokeOnMainThread posts to it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace Android.OS
{
	public interface IBinder
	{
	}

	/// <summary>A key-value map, as Android's Bundle.</summary>
	public class Bundle : Java.Lang.Object
	{
		private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

		internal int Count => _values.Count;

		internal void Put(string key, object value) => _values[key] = value;

		public void PutInt(string key, int value) => _values[key] = value;

		public void PutString(string key, string value) => _values[key] = value;

		public bool ContainsKey(string key) => _values.ContainsKey(key);

		public string GetString(string key) => _values.TryGetValue(key, out object value) && value is string s ? s : null;

		public string[] GetStringArray(string key) => _values.TryGetValue(key, out object value) ? value as string[] : null;

		public int GetInt(string key) => _values.TryGetValue(key, out object value) && value is int i ? i : 0;

		public Java.Lang.Object Get(string key)
		{
			if (!_values.TryGetValue(key, out object value) || value == null)
			{
				return null;
			}
			return value as Java.Lang.Object ?? new Java.Lang.String(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
		}
	}

	public enum BuildVersionCodes
	{
		M = 23,
		N = 24,
		O = 26,
		OMr1 = 27,
		P = 28,
		Q = 29
	}

	public static class Build
	{
		public static string Manufacturer { get; set; } = "Stubs";

		public static string Model { get; set; } = "AndroidHost";

		public static class VERSION
		{
			/// <summary>The Android version that the stand-in plays.</summary>
			public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.Q;

			public static string Release { get; set; } = "10";
		}
	}

	public class Message : Java.Lang.Object
	{
		internal Handler Target;

		public Bundle Data { get; set; }
	}

	public class Handler : Java.Lang.Object
	{
		private readonly Looper _looper;

		public Handler(Looper looper)
		{
			_looper = looper;
		}

		public Handler(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
		{
			_looper = Looper.MainLooper;
		}

		public Message ObtainMessage() => new Message { Target = this };

		public bool SendMessage(Message message)
		{
			_looper.Post(() => HandleMessage(message));
			return true;
		}

		public bool Post(Action action)
		{
			_looper.Post(action);
			return true;
		}

		public virtual void HandleMessage(Message msg)
		{
		}
	}

	/// <summary>The main thread's message loop.</summary>
	public sealed class Looper : Java.Lang.Object
	{
		private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
		private Thread _thread;
		private bool _quit;

		public static Looper MainLooper { get; } = new Looper();

		/// <summary>Makes the calling thread the main thread: its SynchronizationContext posts to this loop.</summary>
		public static void PrepareMainLooper()
		{
			MainLooper._thread = Thread.CurrentThread;
			SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(MainLooper));
		}

		public bool IsCurrentThread => _thread == Thread.CurrentThread;

		public void Post(Action action) => _queue.Add(action);

		/// <summary>Runs the loop until Quit.</summary>
		public void Loop()
		{
			_quit = false;
			while (!_quit)
			{
				Dispatch(_queue.Take());
			}
		}

		public void Quit() => Post(() => _quit = true);

		/// <summary>Runs messages until stop() is true or the timeout passes; returns stop().</summary>
		public bool RunUntil(Func<bool> stop, TimeSpan timeout)
		{
			DateTime end = DateTime.UtcNow + timeout;
			while (!stop())
			{
				TimeSpan left = end - DateTime.UtcNow;
				if (left <= TimeSpan.Zero)
				{
					return false;
				}
				if (_queue.TryTake(out Action action, left < TimeSpan.FromMilliseconds(50) ? left : TimeSpan.FromMilliseconds(50)))
				{
					Dispatch(action);
				}
			}
			return true;
		}

		/// <summary>Runs messages for the given time.</summary>
		public void RunFor(TimeSpan time) => RunUntil(() => false, time);

		/// <summary>Runs messages until none has come for the given quiet time (or the timeout passes).</summary>
		public bool RunUntilIdle(TimeSpan quiet, TimeSpan timeout)
		{
			DateTime end = DateTime.UtcNow + timeout;
			while (DateTime.UtcNow < end)
			{
				if (!_queue.TryTake(out Action action, quiet))
				{
					return true;
				}
				Dispatch(action);
			}
			return false;
		}

		/// <summary>An exception on the main thread goes to AndroidEnvironment.UnhandledExceptionRaiser; unhandled, it ends the loop.</summary>
		private static void Dispatch(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				if (!Android.Runtime.AndroidEnvironment.Raise(e))
				{
					throw;
				}
			}
		}

		private sealed class LooperSynchronizationContext : SynchronizationContext
		{
			private readonly Looper _looper;

			public LooperSynchronizationContext(Looper looper)
			{
				_looper = looper;
			}

			public override void Post(SendOrPostCallback d, object state) => _looper.Post(() => d(state));

			public override void Send(SendOrPostCallback d, object state)
			{
				if (_looper.IsCurrentThread)
				{
					d(state);
					return;
				}
				using (var done = new ManualResetEventSlim())
				{
					_looper.Post(() => { try { d(state); } finally { done.Set(); } });
					done.Wait();
				}
			}

			public override SynchronizationContext CreateCopy() => this;
		}
	}
}

namespace Android.Runtime
{
	public enum JniHandleOwnership
	{
		DoNotTransfer = 0,
		TransferLocalRef = 1,
		TransferGlobalRef = 2
	}

	[AttributeUsage(AttributeTargets.All)]
	public sealed class PreserveAttribute : Attribute
	{
		public bool AllMembers { get; set; }
	}

	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
	public sealed class GeneratedEnumAttribute : Attribute
	{
	}

	public class RaiseThrowableEventArgs : EventArgs
	{
		public RaiseThrowableEventArgs(Exception exception)
		{
			Exception = exception;
		}

		public Exception Exception { get; }

		public bool Handled { get; set; }
	}

	public static class AndroidEnvironment
	{
		public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

		/// <summary>Returns true when a handler marked the exception handled.</summary>
		internal static bool Raise(Exception exception)
		{
			var args = new RaiseThrowableEventArgs(exception);
			UnhandledExceptionRaiser?.Invoke(null, args);
			return args.Handled;
		}
	}

	public static class ResourceIdManager
	{
		public static void UpdateIdValues()
		{
		}
	}
}

namespace Android
{
	public static class Manifest
	{
		public static class Permission
		{
			public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
			public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
		}
	}

	/// <summary>Ids of the platform's own resources that 004 names.</summary>
	public static class Resource
	{
		public static class Animation
		{
			public const int FadeIn = 17432576;
			public const int FadeOut = 17432577;
		}

		public static class String
		{
			public const int Cancel = 17039360;
			public const int Ok = 17039370;
		}
	}
}
