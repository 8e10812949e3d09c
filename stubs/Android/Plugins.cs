// Stand-in of Plugin.CurrentActivity, Plugin.Permissions and Plugin.Geolocator (no registry serves them
// here): the members the app calls, answering from the phone's state (stubs/Android/Phone.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Plugin.Geolocator.Abstractions;
using Plugin.Permissions.Abstractions;

namespace Plugin.CurrentActivity
{
	public class CrossCurrentActivity
	{
		public static CrossCurrentActivity Current { get; } = new CrossCurrentActivity();
		public Activity Activity { get; private set; }

		public void Init(Activity activity, Bundle bundle) { Activity = activity; }
	}
}

namespace Plugin.Permissions.Abstractions
{
	public enum Permission { Location = 3 }
	public enum PermissionStatus { Denied = 0, Granted = 2, Unknown = 4 }
}

namespace Plugin.Permissions
{
	public static class CrossPermissions
	{
		public static PermissionsImplementation Current => PermissionsImplementation.Current;
	}

	public class PermissionsImplementation
	{
		public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

		const int requestCode = 24;
		TaskCompletionSource<Dictionary<Permission, PermissionStatus>> oczekuje;
		readonly HashSet<string> odmowione = new HashSet<string>();

		/// <summary>
		/// This stub maps every Permission value to the two location permissions, whereas the
		/// plugin maps each permission to its own Android names.
		/// </summary>
		static string[] Nazwy(Permission permission) => new[] { Android.Manifest.Permission.AccessCoarseLocation, Android.Manifest.Permission.AccessFineLocation };

		public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
		{
			return Task.FromResult(Nazwy(permission).All(Phone.IsGranted) ? PermissionStatus.Granted : PermissionStatus.Denied);
		}

		// As Android: the rationale is to be shown once the user has denied the permission
		public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission)
		{
			return Task.FromResult(Nazwy(permission).Any(odmowione.Contains));
		}

		// Opens the phone's permission dialog; the answer comes back through the activity's OnRequestPermissionsResult
		public async Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
		{
			var wynik = new Dictionary<Permission, PermissionStatus>();
			foreach (var permission in permissions)
				wynik[permission] = await CheckPermissionStatusAsync(permission);
			var brakujace = permissions.Where(p => wynik[p] != PermissionStatus.Granted).SelectMany(Nazwy).ToArray();
			if (brakujace.Length == 0)
				return wynik;

			lock (this)
			{
				if (oczekuje == null)
				{
					oczekuje = new TaskCompletionSource<Dictionary<Permission, PermissionStatus>>(TaskCreationOptions.RunContinuationsAsynchronously);
					Phone.RequestPermissions(CurrentActivity.CrossCurrentActivity.Current.Activity, brakujace, requestCode);
				}
			}
			var odpowiedz = await oczekuje.Task;
			foreach (var permission in permissions)
				wynik[permission] = odpowiedz.TryGetValue(permission, out var status) ? status : wynik[permission];
			return wynik;
		}

		public void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
		{
			if (requestCode != PermissionsImplementation.requestCode)
				return;
			for (int i = 0; i < permissions.Length; i++)
				if (grantResults[i] == Android.Content.PM.Permission.Denied)
					odmowione.Add(permissions[i]);
				else
					odmowione.Remove(permissions[i]);
			var status = grantResults.All(g => g == Android.Content.PM.Permission.Granted) ? PermissionStatus.Granted : PermissionStatus.Denied;
			TaskCompletionSource<Dictionary<Permission, PermissionStatus>> zadanie;
			lock (this)
			{
				zadanie = oczekuje;
				oczekuje = null;
			}
			zadanie?.TrySetResult(new Dictionary<Permission, PermissionStatus> { [Permission.Location] = status });
		}
	}
}

namespace Plugin.Geolocator.Abstractions
{
	public class Position
	{
		public Position(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public double Altitude { get; set; }
		public double Speed { get; set; }
	}

	public enum GeolocationError { PositionUnavailable, Unauthorized }

	public class GeolocationException : Exception
	{
		public GeolocationException(GeolocationError error) : base("Geolocation error: " + error) { }
	}
}

namespace Plugin.Geolocator
{
	public class CrossGeolocator
	{
		public static CrossGeolocator Current { get; } = new CrossGeolocator();

		// The fix the phone reports (`gps LAT LON SPEED`), which takes the receiver half a second; none when location is off or not permitted
		public async Task<Position> GetPositionAsync(TimeSpan? timeout = null)
		{
			// This stub ignores the timeout, and a fix always takes half a second, whereas the
			// plugin stops waiting once the timeout has passed.
			if (!Phone.IsGranted(Android.Manifest.Permission.AccessFineLocation))
				throw new GeolocationException(GeolocationError.Unauthorized);
			await Task.Delay(500);
			var fix = Phone.Gps;
			if (fix == null)
				throw new GeolocationException(GeolocationError.PositionUnavailable);
			return new Position(fix.Latitude, fix.Longitude) { Speed = fix.Speed, Altitude = fix.Altitude };
		}
	}
}
