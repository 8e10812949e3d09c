/*
 * Gives all tests one server on a free loopback port and one data folder, and resets both before
 * each test. The constructor quits the phone, clears GPS, sets the country to pl, deletes the
 * settings and permission files, empties the four tables and the server's lists, and points
 * Settings.Host at the server. Tests then add state (Zalogowany, ZLokalizacja), call Start, and
 * read the screen with Ekran or poll a value with Czekaj; both retry every 100 ms. Tests run one
 * at a time because they all share these statics.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ObraLio.Droid;
using ObraLio.Helpers;
using ObraLio.Repo;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObraLio.Tests
{
	/// <summary>
	/// Each test gets empty app data, the server stand-in in this process, and the phone starting MainActivity.
	/// </summary>
	public abstract class TestTelefonu : IDisposable
	{
		/// <summary>
		/// The process ID in the name gives separate test processes separate folders.
		/// </summary>
		protected static readonly string Folder = Path.Combine(Path.GetTempPath(), "obralio-tests-" + Environment.ProcessId);
		protected static readonly CompanyServer Serwer = StartSerwera();

		static CompanyServer StartSerwera()
		{
			// Runs in Serwer's static initializer, so it happens before any test; Folder is
			// already set because static initializers run in declaration order.
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", Folder);
			Directory.CreateDirectory(Folder);
			// Port 0 makes the OS pick a free port; the listener is stopped so that CompanyServer
			// can take that port.
			var wolny = new TcpListener(IPAddress.Loopback, 0);
			wolny.Start();
			int port = ((IPEndPoint)wolny.LocalEndpoint).Port;
			wolny.Stop();
			var serwer = new CompanyServer(Path.Combine(AppContext.BaseDirectory, "data.json"));
			serwer.Start(port);
			return serwer;
		}

		protected TestTelefonu()
		{
			Phone.Quit();
			Phone.Gps = null;
			Phone.Country = "pl";
			// File.Delete does nothing when the file is missing, so the first test passes here
			// too.
			File.Delete(Path.Combine(Folder, "settings.json"));
			File.Delete(Path.Combine(Folder, ".phone-permissions"));
			App.Database.database.DeleteAllAsync<ModelKraje>().Wait();
			App.Database.database.DeleteAllAsync<ModelPrzejKraje>().Wait();
			App.Database.database.DeleteAllAsync<ModelLoc>().Wait();
			App.Database.database.DeleteAllAsync<ModelStatusy>().Wait();
			lock (Serwer)
			{
				Serwer.Positions.Clear();
				Serwer.Statuses.Clear();
				Serwer.Events.Clear();
				Serwer.Version = 1;
			}
			Helpers.Settings.Host = Serwer.Url;
			AlarmRevercer.ReTime = 60000;
			AlarmRevercer.lastStart = DateTime.Now;
		}

		public void Dispose() => Phone.Quit();

		protected static void Zalogowany()
		{
			Helpers.Settings.NipFirmy = "5260250274";
			Helpers.Settings.UserCode = "101";
			Helpers.Settings.IdFirmy = 3;
			Helpers.Settings.IdKierowcy = 7;
			Helpers.Settings.ImieKierowcy = "Jan Kowalski";
		}

		protected static void ZLokalizacja()
		{
			File.WriteAllLines(Path.Combine(Folder, ".phone-permissions"), new[] { Android.Manifest.Permission.AccessFineLocation, Android.Manifest.Permission.AccessCoarseLocation });
		}

		protected static void Start()
		{
			Phone.Start(typeof(MainActivity).Assembly, Folder);
			Phone.Settle();
		}

		protected static void Tap(string co) => Assert.Equal("", Phone.Tap(co));

		/// <summary>The screen once it shows the text (up to ten seconds).</summary>
		protected static string Ekran(string pokazuje)
		{
			var ekran = Phone.Screen();
			// 100 tries 100 ms apart make the ten seconds, and the screen is rendered again on
			// each try.
			for (int i = 0; i < 100 && !ekran.Contains(pokazuje); i++)
			{
				Thread.Sleep(100);
				ekran = Phone.Screen();
			}
			// Checked before the text, so a crash fails with its own assertion rather than as
			// missing text.
			Assert.False(Phone.Crashed);
			Assert.True(ekran.Contains(pokazuje), "the screen shows no \"" + pokazuje + "\":\n" + ekran);
			return ekran;
		}

		protected static T Czekaj<T>(Func<T> wartosc, Func<T, bool> warunek, int sekundy = 10)
		{
			var w = wartosc();
			// sekundy * 10 polls 100 ms apart; if the condition never holds, the Assert after the
			// loop fails the test.
			for (int i = 0; i < sekundy * 10 && !warunek(w); i++)
			{
				Thread.Sleep(100);
				w = wartosc();
			}
			Assert.True(warunek(w));
			return w;
		}
	}
}
