/*
 * Android side of IDependencyApp. The assembly attribute registers it with the Xamarin.Forms
 * DependencyService, and AlarmRevercer also creates it directly with new. It reports the OS
 * release and SDK as a string, the package version code, the network country code, and whether
 * both location permissions are granted. Only ReadCountry changes state, filling Kraj and AccKraj,
 * so on a given instance those keep their defaults until it has run.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Telephony;
using Android.Widget;
using ObraLio.Helpers;
using Xamarin.Forms;
using Android;
using Android.Support.V4.Content;
using Android.Content.PM;

[assembly: Dependency(typeof(ObraLio.Droid.DependencyApp))]
namespace ObraLio.Droid
{
	/// <summary>
	/// Dependency Service 
	/// </summary>
	public class DependencyApp : IDependencyApp
	{
		private string pKraj = "";
		public string Kraj { get { return pKraj; } }

        private bool pAccKraj;
		public bool AccKraj { get { return pAccKraj; } }

		/// <summary>
		/// Pobieranie systemu operacyjnego
		/// </summary>
		public string getSystem()
		{
			string ver = Build.VERSION.Release;
			string sver = Build.VERSION.Sdk;
			string os = Build.VERSION.BaseOs;

			// Example: release 9 and SDK 28 with an empty base OS give " sys_9_sdk_28_os_",
			// leading space included.
			return " sys_" + ver + "_sdk_" + sver + "_os_" + os;
		}
		/// <summary>
		/// Pobieranie wersji aplikacji
		/// </summary>
		public int GetVersion()
		{
            var context = Android.App.Application.Context;
            PackageManager pm = context.PackageManager;
            PackageInfo pi = pm.GetPackageInfo(context.PackageName, 0);

            return pi.VersionCode;
        }

		/// <summary>
		/// Pobieranie buildu aplikacji
		/// </summary>
		public int GetBuild()
		{
            var context = Android.App.Application.Context;
            PackageManager pm = context.PackageManager;
            PackageInfo pi = pm.GetPackageInfo(context.PackageName, 0);

            // Returns the same VersionCode as GetVersion.
            return pi.VersionCode;
        }


		/// <summary>
		/// return kraj
		/// </summary>
		/// <returns>string kraj</returns>
		public string ReadCountry()
		{
			
			string ctr = "";
			TelephonyManager tm = (TelephonyManager)Android.App.Application.Context.GetSystemService(Android.App.Application.TelephonyService);
			try
			{
                pAccKraj = true;
                // An exception here leaves ctr empty, and an empty ctr is turned into "--" by the
                // finally block.
                ctr = tm.NetworkCountryIso;
                tm.GetSimState(0);
                SimState ss = tm.SimState;
                pKraj = ctr;

            }
			catch
			{
				ctr = "";
                pAccKraj = false;
			}
			finally
			{
				// After an exception AccKraj stays false and "--" is returned. An empty code
				// without an exception also gives "--" but leaves AccKraj true. Only a non-empty
				// code is stored in Kraj as read.
				if (ctr == "")
				{
					ctr = "--";
					pKraj = ctr;
				}
				else
				{
                    pAccKraj = true;
				}
			}

            return ctr;
            
        }

		public bool LocalizationPermission()
		{
			// True only when both fine and coarse location are granted; if either is missing the
			// result is false.
			if (ContextCompat.CheckSelfPermission(Android.App.Application.Context, Manifest.Permission.AccessFineLocation) == Permission.Granted
				&& ContextCompat.CheckSelfPermission(Android.App.Application.Context, Manifest.Permission.AccessCoarseLocation) == Permission.Granted)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
	}
}
