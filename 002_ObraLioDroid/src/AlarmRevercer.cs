/*
 * Runs a self-repeating alarm loop. Each broadcast takes a partial wake lock and, if StatusyDane
 * reports being at work, reads the network country, checks it through Countries and asks
 * StatusyDane for a GPS reading. StatusyDane answers through the two subscribed handlers. They
 * wrap the position, or its absence, in an EVTEROPosition and publish it on MessagingCenter; a
 * position also updates the moving/stopped status. Static fields carry the alarm, the timing and
 * the last country from one broadcast to the next.
 */
using System;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Widget;
using Android.Support.V4.App;
using LANDANIX.Repo;
using Plugin.Geolocator.Abstractions;
using ObraLio.Repo;
using Xamarin.Forms;

namespace ObraLio.Droid
{
	[BroadcastReceiver]
	class AlarmRevercer : BroadcastReceiver
	{
		/// <summary>
		/// Assigned by MainActivity.OnCreate together with PeI; OnReceive reschedules through both,
		/// so they must be set before the first broadcast arrives.
		/// </summary>
		public static AlarmManager alarm = null;
		/// <summary>
		/// Delay in milliseconds before the next broadcast: 60000 is one minute.
		/// </summary>
		public static int ReTime = 60000;
		/// <summary>
		/// Time of the last reading with speed above 3, used by the five-minute stop rule in
		/// PosEventHandler.
		/// </summary>
		public static DateTime lastStart = DateTime.Now;
		public static PendingIntent PeI;
		public static Vibrator vibrator;
		public static string lastCountry;
		public Position position;

		public void noGPSEventHandler(StatusyDane sender)
		{
			EVTEROPosition position = new EVTEROPosition
			{
				position = null,
				status = ObraLio.Helpers.Settings.StatusId,
				createdAt = DateTime.Now,
				country = lastCountry
			};

			MessagingCenter.Send<EVTEROPosition>(position, "EVTEROPosition");
		}

		public void PosEventHandler(StatusyDane sender, Position p)
		{
			EVTEROPosition evteroPos = new EVTEROPosition
			{
				position = p,
				status = ObraLio.Helpers.Settings.StatusId,
				createdAt = DateTime.Now,
				country = lastCountry
			};

			// Above speed 3 the status becomes 1 and lastStart is refreshed. Otherwise status 1
			// drops to 0 only on the first slow reading more than five minutes after the last fast
			// one. dodajStatus is called only when the status changes.
			if (p.Speed > 3)
			{
				lastStart = DateTime.Now;
				if (evteroPos.status != 1)
				{
					evteroPos.status = 1;
					sender.dodajStatus(evteroPos.status, lastCountry, lastStart);
				}
			}
			else
			{
				if (evteroPos.status == 1)
				{
					if (DateTime.Now.Subtract(lastStart) > TimeSpan.FromMinutes(5))
					{
						evteroPos.status = 0;
						sender.dodajStatus(evteroPos.status, lastCountry, lastStart);
					}
				}
			}

			MessagingCenter.Send<EVTEROPosition>(evteroPos, "EVTEROPosition");

			sender.ZapiszStanPozycjiGPS(lastCountry, p);
		}

		public override void OnReceive(Context context, Intent intent)
		{
			PowerManager pm = (PowerManager)context.GetSystemService(Context.PowerService);
			// The partial wake lock keeps the CPU running through the work and rescheduling below
			// and is released at the end.
			PowerManager.WakeLock wakeLock = pm.NewWakeLock(WakeLockFlags.Partial, "AlarmRevercer");
			wakeLock.Acquire();

			StatusyDane evteroStatusy = new StatusyDane();

			// Handlers are attached before readGPSPos so its result reaches them.
			evteroStatusy.readPositionHandle += new StatusyDane.PosEventHandler(PosEventHandler);
			evteroStatusy.noGPSPositionHandle += new StatusyDane.NoGPSEventHandler(noGPSEventHandler);

			if (evteroStatusy.CzyJestWPracy())
			{
				DependencyApp depend = new DependencyApp();
				lastCountry = depend.ReadCountry();

				Countries C = new Countries();
				C.CheckCountry(lastCountry);

				evteroStatusy.readGPSPos();

			}
			// Set fires once, so rescheduling here on every broadcast, at work or not, keeps the
			// loop running every ReTime milliseconds.
			alarm.Set(AlarmType.RtcWakeup, Java.Lang.JavaSystem.CurrentTimeMillis() + ReTime, PeI);

			wakeLock.Release();
		}
	}
}
