// Stand-in of the Android API that the head calls (Mono.Android is not to be had here): the types and
// members it uses, doing their work on the phone's state (stubs/Android/Phone.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Telephony;

namespace Android
{
	public static class Manifest
	{
		public static class Permission
		{
			public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
			public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
		}
	}
}

namespace Android.Content
{
	public class Context
	{
		public const string AlarmService = "alarm";
		public const string PowerService = "power";
		public const string VibratorService = "vibrator";
		public const string TelephonyService = "phone";

		public virtual object GetSystemService(string name)
		{
			switch (name)
			{
				case AlarmService: return AlarmManager.Instance;
				case PowerService: return new PowerManager();
				case VibratorService: return new Vibrator();
				case TelephonyService: return new TelephonyManager();
				default: return null;
			}
		}

		public PackageManager PackageManager => new PackageManager();
		public string PackageName => Phone.Manifest.Root.Attribute("package")?.Value;
	}

	public class Intent
	{
		public Intent(Context context, Type type) { Type = type; }
		public Type Type { get; }
	}

	public abstract class BroadcastReceiver
	{
		public abstract void OnReceive(Context context, Intent intent);
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class BroadcastReceiverAttribute : Attribute { }
}

namespace Android.Content.PM
{
	public enum Permission { Denied = -1, Granted = 0 }
	public enum PackageInfoFlags { None = 0 }
	[Flags] public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }
	public enum ScreenOrientation { Portrait = 1 }

	public class PackageInfo
	{
		public int VersionCode { get; set; }
	}

	public class PackageManager
	{
		// The version is the android:versionCode of the head's AndroidManifest.xml
		public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
		{
			XNamespace android = "http://schemas.android.com/apk/res/android";
			// This stub ignores packageName and flags. Android looks the package up and throws
			// PackageManager.NameNotFoundException for an unknown name.
			return new PackageInfo { VersionCode = int.Parse(Phone.Manifest.Root.Attribute(android + "versionCode").Value) };
		}
	}
}

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
		public bool MainLauncher { get; set; }
		public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
		public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
	}

	public class Application : Context
	{
		public static Context Context { get; internal set; }
	}

	public class Activity : Context
	{
		public Android.Views.Window Window { get; } = new Android.Views.Window();

		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnPause() { }
		protected virtual void OnResume() { }

		public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

		internal void PerformCreate() => OnCreate(null);
		internal void PerformPause() => OnPause();
		internal void PerformResume() => OnResume();
	}

	public enum AlarmType { RtcWakeup = 0 }
	public enum PendingIntentFlags { None = 0 }

	public class PendingIntent
	{
		static readonly Dictionary<(Type, int), PendingIntent> wydane = new Dictionary<(Type, int), PendingIntent>();
		public Context Context { get; private set; }
		public Intent Intent { get; private set; }

		// The same receiver and request code give the same PendingIntent
		public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
		{
			lock (wydane)
			{
				if (!wydane.TryGetValue((intent.Type, requestCode), out var pi))
					wydane[(intent.Type, requestCode)] = pi = new PendingIntent();
				pi.Context = context;
				pi.Intent = intent;
				return pi;
			}
		}
	}

	public class AlarmManager
	{
		internal static readonly AlarmManager Instance = new AlarmManager();
		readonly Dictionary<PendingIntent, IDisposable> oczekujace = new Dictionary<PendingIntent, IDisposable>();

		// A new Set for the same PendingIntent replaces the pending alarm
		public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation)
		{
			lock (oczekujace)
			{
				if (oczekujace.TryGetValue(operation, out var stary))
					stary.Dispose();
				// This stub ignores the alarm type and runs the receiver on the main thread at the
				// given time. On Android, Set is inexact from API 19 on, so the system may deliver
				// the alarm later.
				oczekujace[operation] = Phone.Schedule(TimeSpan.FromMilliseconds(Math.Max(0, triggerAtMillis - Java.Lang.JavaSystem.CurrentTimeMillis())), () =>
				{
					var receiver = (BroadcastReceiver)Activator.CreateInstance(operation.Intent.Type, true);
					receiver.OnReceive(operation.Context, operation.Intent);
					return false;
				});
			}
		}
	}
}

namespace Android.OS
{
	public class Bundle { }

	public static class Build
	{
		public static class VERSION
		{
			/// <summary>
			/// These are fixed values in this stub, whereas on Android they describe the device's
			/// system.
			/// </summary>
			public static string Release => "14";
			public static string Sdk => "34";
			public static string BaseOs => "";
		}
	}

	public enum WakeLockFlags { Partial = 1 }

	public class PowerManager
	{
		public WakeLock NewWakeLock(WakeLockFlags levelAndFlags, string tag) => new WakeLock();

		// The stand-in's processor never sleeps, so the lock has nothing to hold
		public class WakeLock
		{
			public void Acquire() { }
			public void Release() { }
		}
	}

	public class Vibrator { }
}

namespace Android.Telephony
{
	public enum SimState { Unknown = 0, Ready = 5 }

	public class TelephonyManager
	{
		// The country of the network the phone is in, as the user set it with `country CC`
		public string NetworkCountryIso => Phone.Country;
		/// <summary>
		/// The SIM is always Ready in this stub, whatever the slot, whereas Android reports the
		/// real SIM state.
		/// </summary>
		public SimState SimState => SimState.Ready;
		public SimState GetSimState(int slotIndex) => SimState.Ready;
	}
}

namespace Android.Views
{
	[Flags] public enum WindowManagerFlags { KeepScreenOn = 0x80 }

	// The text screen never turns off
	public class Window
	{
		public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) { }
	}
}

namespace Android.Runtime
{
	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
	public class GeneratedEnumAttribute : Attribute { }
}

namespace Android.Support.V4.Content
{
	public static class ContextCompat
	{
		public static Permission CheckSelfPermission(Context context, string permission)
		{
			return Phone.IsGranted(permission) ? Permission.Granted : Permission.Denied;
		}
	}
}

// Namespaces that the head only imports
namespace Android.Widget { public class Toast { } }
namespace Android.Net { public class Uri { } }
namespace Android.App.Job { public class JobService { } }
namespace Android.Support.V4.App { public class ActivityCompat { } }
namespace Android.Support.V4.View { public class ViewCompat { } }

namespace Java.Lang
{
	public static class JavaSystem
	{
		public static long CurrentTimeMillis() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
	}
}
