// Stand-in for the Xamarin.Essentials members that 003 and 004 call (the package's net10.0 assembly throws for them):
// the clipboard holds text in memory, the device is an Android one, and the stand-in device grants every permission.
using System;
using System.Threading.Tasks;

[assembly: System.Reflection.AssemblyVersion("1.0.0.0")]

namespace Xamarin.Essentials
{
	public static class Clipboard
	{
		/// <summary>The text last copied.</summary>
		public static string Text { get; private set; }

		/// <summary>
		/// Keeps the text in memory only, unlike Xamarin.Essentials, which puts it on the device
		/// clipboard.
		/// </summary>
		public static Task SetTextAsync(string text)
		{
			Text = text;
			return Task.CompletedTask;
		}
	}

	public readonly struct DevicePlatform : IEquatable<DevicePlatform>
	{
		private readonly string _name;

		private DevicePlatform(string name)
		{
			_name = name;
		}

		public static DevicePlatform Android { get; } = new DevicePlatform("Android");

		public bool Equals(DevicePlatform other) => string.Equals(_name, other._name);

		public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);

		public override int GetHashCode() => _name?.GetHashCode() ?? 0;

		public override string ToString() => _name ?? string.Empty;

		public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);

		public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
	}

	public static class DeviceInfo
	{
		public static DevicePlatform Platform => DevicePlatform.Android;
	}

	public enum PermissionStatus
	{
		Unknown = 0,
		Denied = 1,
		Disabled = 2,
		Granted = 3,
		Restricted = 4
	}

	public static class Permissions
	{
		public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() => new TPermission().CheckStatusAsync();

		public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() => new TPermission().RequestAsync();

		public abstract class BasePermission
		{
			public abstract Task<PermissionStatus> CheckStatusAsync();

			public abstract Task<PermissionStatus> RequestAsync();
		}

		public class BasePlatformPermission : BasePermission
		{
			/// <summary>
			/// Always Granted here, with no prompt, unlike Xamarin.Essentials, which reports the
			/// platform's actual permission state.
			/// </summary>
			public override Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(PermissionStatus.Granted);

			public override Task<PermissionStatus> RequestAsync() => Task.FromResult(PermissionStatus.Granted);
		}

		public class LocationWhenInUse : BasePlatformPermission
		{
		}
	}
}
