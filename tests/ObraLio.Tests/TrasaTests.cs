/*
 * Tests positions at work: sending them, the status chosen from speed, the signal and network
 * lines, crossing a border and its question, and the location permission. StartWPracy sets ReTime
 * to 1000 so that positions come each second, then starts work. Phone.Gps and Phone.Country feed
 * the app a position and a country, and a null Gps shows as no signal.
 */
using System;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using ObraLio.Droid;
using ObraLio.Repo;
using Plugin.Geolocator.Abstractions;
using Xunit;

namespace ObraLio.Tests
{
	public class TrasaTests : TestTelefonu
	{
		/// <summary>
		/// Copied under the lock the listener takes while it adds positions.
		/// </summary>
		JObject[] Pozycje()
		{
			lock (Serwer)
				return Serwer.Positions.ToArray();
		}

		void StartWPracy()
		{
			ZLokalizacja();
			Zalogowany();
			AlarmRevercer.ReTime = 1000;
			Start();
			Ekran("START PRACA");
			Tap("pracaOff.png");
			Ekran("ZAKOŃCZ PRACĘ");
		}

		/// <summary>
		/// Polls until a crossing row for that country exists.
		/// </summary>
		ModelPrzejKraje Przejazd(string kraj) =>
			Czekaj(() => App.Database.database.Table<ModelPrzejKraje>().Where(p => p.Kraj == kraj).FirstOrDefaultAsync().Result, p => p != null);

		[Fact]
		public void CyklPozycjiWPracy()
		{
			Phone.Gps = new Position(52.2, 21.0) { Speed = 12 };
			StartWPracy();
			var pozycja = Czekaj(Pozycje, p => p.Length > 0).First();
			Assert.Equal(52.2, (double)pozycja["Latitude"]);
			// Status 1 (JAZDA) at speed 12.
			Assert.Equal(1, (int)pozycja["Status"]);
			Assert.Equal(7, (int)pozycja["UserId"]);
			Assert.Equal("pl", (string)pozycja["Country"]);
			var ekran = Ekran("JAZDA");
			Assert.Contains("SYGNAŁ LOKALIZACJA OK", ekran);
			Assert.Contains("DOSTĘP DO  INTERNET SIECI OK", ekran);
			Czekaj(() => App.Database.database.Table<ModelLoc>().CountAsync().Result, n => n > 0);

			// slow, but not five minutes since the last fast reading: still JAZDA
			Phone.Gps = new Position(52.2, 21.0) { Speed = 1 };
			Thread.Sleep(2500);
			Assert.Equal(1, Helpers.Settings.StatusId);
			// Setting lastStart six minutes back passes the five minutes, so the status drops to
			// PRZERWA (0).
			AlarmRevercer.lastStart = DateTime.Now.AddMinutes(-6);
			Ekran("PRZERWA");
			Assert.Equal(0, Helpers.Settings.StatusId);

			Phone.Gps = null;
			Ekran("BRAK SYGNAŁU LOKALIZACJI");

			Phone.Gps = new Position(52.2, 21.0) { Speed = 12 };
			Tap("pracaOn.png");
			Ekran("START PRACA");
			// Positions sent just before work ended may still arrive during the first 1.5 s; after
			// clearing, 2.5 s must bring none.
			Thread.Sleep(1500);
			lock (Serwer)
				Serwer.Positions.Clear();
			Thread.Sleep(2500);
			Assert.Empty(Pozycje());
		}

		[Fact]
		public void PrzejazdGranicyIPytanieKraju()
		{
			Phone.Gps = new Position(52.2, 21.0) { Speed = 12 };
			StartWPracy();
			// Starting in pl records a pl crossing with status -1, and no UWAGA question shows.
			Assert.Equal(-1, Czekaj(() => Przejazd("pl"), p => p.status != 0).status);
			Assert.DoesNotContain("UWAGA", Ekran("ZAKOŃCZ PRACĘ"));

			Phone.Country = "de";
			var telefon = new DependencyApp();
			Assert.Equal("de", telefon.ReadCountry());
			Assert.True(telefon.AccKraj);
			var ekran = Ekran("Określ cel przejazdu");
			Assert.Contains("Witaj w Niemczech", ekran);
			Assert.Contains("<rde.png>", ekran);
			Assert.Contains("(Tranzyt)", ekran);
			Tap("Załadunek");
			// The answer saved for Załadunek is 2 and for Rozładunek 1; this question is closed by
			// a second tap, the next one by Zatwierdź.
			Tap("Załadunek");
			Ekran("ZAKOŃCZ PRACĘ");
			var de = Przejazd("de");
			Assert.Equal((1, 2, "pl"), (de.status, de.Odpowiedz, de.KrajPoprzeni));

			Phone.Country = "cz";
			Ekran("Witaj w Czechach");
			Tap("Rozładunek");
			Tap("Zatwierdź");
			Ekran("ZAKOŃCZ PRACĘ");
			Assert.Equal(1, Czekaj(() => Przejazd("cz"), p => p.status == 1).Odpowiedz);

			Phone.Country = "fr";
			// fr is not among the three countries in the server's data, so its row must end with
			// status -1, answer 0 and no UWAGA; it is read again after 1.5 s to catch any later
			// change.
			Przejazd("fr");
			Thread.Sleep(1500);
			var fr = Przejazd("fr");
			Assert.Equal((-1, 0), (fr.status, fr.Odpowiedz));
			Assert.DoesNotContain("UWAGA", Ekran("ZAKOŃCZ PRACĘ"));
		}

		[Fact]
		public void ZgodaNaLokalizacje()
		{
			Zalogowany();
			Phone.Gps = new Position(52.2, 21.0);
			AlarmRevercer.ReTime = 1000;
			Start();
			// Refuses the permission dialog shown at start.
			Tap("Deny");
			Ekran("BRAK SYGNAŁU LOKALIZACJI");
			// at work a position message comes each second; the third asks again
			Tap("pracaOff.png");
			Ekran("Zezwolenie na odczyt lokalizacji");
			Tap("OK");
			Tap("Deny");
			Ekran("BRAK SYGNAŁU LOKALIZACJI");
			// Tapping locationOff.png asks for the permission again.
			Tap("locationOff.png");
			Tap("OK");
			Tap("Allow");
			Ekran("SYGNAŁ LOKALIZACJA OK");
			Assert.True(new DependencyApp().LocalizationPermission());
		}
	}
}
