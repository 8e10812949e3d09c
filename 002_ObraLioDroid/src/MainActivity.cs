/*
 * Portrait launcher activity that starts the Xamarin.Forms App, keeps the screen on and starts
 * AlarmRevercer's background loop. It hands the AlarmManager, the broadcast PendingIntent and the
 * vibrator to AlarmRevercer's static fields. It then schedules the first broadcast six seconds
 * later, after which AlarmRevercer reschedules itself. Permission results are forwarded to
 * Plugin.Permissions.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.App.Job;
using Plugin.Permissions;
using Android.Support.V4.View;
using Android.Support.V4.App;
using Android.Support.V4.Content;

namespace ObraLio.Droid
{
	[Activity(Label = "EVTERO Bus",
		Icon = "@drawable/ikona",
		Theme = "@style/MainTheme",
		MainLauncher = true,
		ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation,
		ScreenOrientation = ScreenOrientation.Portrait)]
	public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
	{
		protected override void OnCreate(Bundle bundle)
		{
			// Layout resources are assigned before base.OnCreate and ahead of the Forms setup that
			// uses them.
			TabLayoutResource = Resource.Layout.Tabbar;
			ToolbarResource = Resource.Layout.Toolbar;
			base.OnCreate(bundle);

			// CrossCurrentActivity is initialised first so plugins can reach this activity.
			Plugin.CurrentActivity.CrossCurrentActivity.Current.Init(this, bundle);

			// Forms.Init has to run before LoadApplication creates the App.
			global::Xamarin.Forms.Forms.Init(this, bundle);

			Window.SetFlags(WindowManagerFlags.KeepScreenOn, WindowManagerFlags.KeepScreenOn);

            LoadApplication(new App());

            // Ustawienie połączenia dostępu do cnotroli przez BroadcastReceiver
            // Utworzenie połączenia
            Intent intent = new Intent(this, typeof(AlarmRevercer));

            // utworzenie połączenia z Activity
            PendingIntent pendingIntent = PendingIntent.GetBroadcast(this, 0, intent, 0);

            // połączenei z opcjami systemowymi
            AlarmManager alarm = (AlarmManager)GetSystemService(Context.AlarmService);

            // zapisanie ustawień systemowych w klasie statycznej BroadcastReceiver
            AlarmRevercer.alarm = alarm;
            AlarmRevercer.PeI = pendingIntent;

            // utworzenie i zapisanie dostępnoci do vibratora
            AlarmRevercer.vibrator = (Vibrator)GetSystemService(Context.VibratorService);

            // uruchomienie BroadcastReceiver
            alarm.Set(AlarmType.RtcWakeup, Java.Lang.JavaSystem.CurrentTimeMillis() + 6000, pendingIntent);
            
		}

		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
		{
			// Plugin.Permissions gets the result first so its pending permission requests can
			// complete.
			PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
			base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
		}

	}
}
