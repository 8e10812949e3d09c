/*
 * Tests a working day through the screen: starting and ending work, changing the status by hand, a
 * delegation, the status upload, going to the background, and what Start does with work left open
 * or with a day that has passed. Each test sets up state through TestTelefonu, taps images or
 * texts, then checks the screen, Helpers.Settings, the ModelStatusy table and the events the
 * server records. The server's lists are read under lock (Serwer), the same object CompanyServer's
 * Listen locks while it answers, so reads never overlap an Answer.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using ObraLio.Repo;
using Xunit;

namespace ObraLio.Tests
{
	public class DzienPracyTests : TestTelefonu
	{
		/// <summary>
		/// Copies Events under the lock so Czekaj can poll a stable array while the listener thread
		/// keeps adding to the list.
		/// </summary>
		string[] Zdarzenia()
		{
			lock (Serwer)
				return Serwer.Events.ToArray();
		}

		/// <summary>
		/// Location permission and a stored login before Start, so the main page with START PRACA
		/// comes up instead of the login page.
		/// </summary>
		void StartZalogowany()
		{
			ZLokalizacja();
			Zalogowany();
			Start();
			Ekran("START PRACA");
		}

		[Fact]
		public void StartIKoniecPracy()
		{
			StartZalogowany();
			Tap("pracaOff.png");
			var ekran = Ekran("ZAKOŃCZ PRACĘ");
			Assert.Contains("PRZERWA", ekran);
			Assert.Contains("00 dni 00:00", ekran);
			// Status numbers as these tests use them: 0 with PRZERWA, -1 with WOLNE, and in
			// RecznaZmianaStatusuTylkoWPracy 2 for PRACA INNA (a2.png) and 1 for JAZDA (a3.png).
			Assert.Equal(0, Helpers.Settings.StatusId);

			Tap("pracaOn.png");
			Assert.Contains("WOLNE", Ekran("START PRACA"));
			Assert.Equal(-1, Helpers.Settings.StatusId);
			Assert.Equal("", Helpers.Settings.Praca);
			// 3/7 matches IdFirmy and IdKierowcy set by Zalogowany, and the 14 digits are a
			// yyyyMMddHHmmss time, as the delegation test parses it; Czekaj is needed because the
			// event arrives over HTTP after the tap returns.
			Assert.Matches(@"^work end 3/7/\d{14}$", Czekaj(Zdarzenia, z => z.Length == 1).Single());
		}

		[Fact]
		public void RecznaZmianaStatusuTylkoWPracy()
		{
			StartZalogowany();
			Tap("Twój status");
			// Before work starts, the status view offers no a2.png.
			Assert.DoesNotContain("<a2.png>", Ekran("WOLNE"));

			Tap("pracaOff.png");
			Tap("Twój status");
			Ekran("<a2.png>");
			Tap("a2.png");
			Ekran("PRACA INNA");
			Tap("Twój status");
			Tap("a3.png");
			Assert.Contains("JAZDA", Ekran("Twój status"));

			var statusy = App.Database.database.Table<ModelStatusy>().ToListAsync().Result;
			// One row per change, in order: 0 from starting work, then 2 from a2.png and 1 from
			// a3.png; none is flagged as sent yet.
			Assert.Equal(new[] { 0, 2, 1 }, statusy.Select(s => s.status));
			Assert.All(statusy, s => Assert.False(s.wyslany));
		}

		[Fact]
		public void DelegacjaZaczynaPraceIKonczySieZNia()
		{
			StartZalogowany();
			Tap("START DELEGACJA");
			var ekran = Ekran("ZAKOŃCZ DELEGACJĘ");
			Assert.Contains("ZAKOŃCZ PRACĘ", ekran);
			// Waits until one event has arrived and expects it to be the delegation start.
			var start = Czekaj(Zdarzenia, z => z.Length == 1).Single();
			Assert.Matches(@"^delegation start 3/7/\d{14}$", start);
			var czas = DateTime.ParseExact(start.Substring(start.Length - 14), "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
			// The stamp is in local time, so it is compared with DateTime.Now and must be under a
			// minute old.
			Assert.True(DateTime.Now - czas < TimeSpan.FromMinutes(1));

			Tap("pracaOn.png");
			Assert.Contains("START DELEGACJA", Ekran("START PRACA"));
			// Three events in all: the delegation start plus a delegation end and a work end from
			// this tap; their order is not checked.
			var zdarzenia = Czekaj(Zdarzenia, z => z.Length == 3);
			Assert.Contains(zdarzenia, z => z.StartsWith("delegation end 3/7/"));
			Assert.Contains(zdarzenia, z => z.StartsWith("work end 3/7/"));
		}

		[Fact]
		public void StatusyWysylanePaczkaCoMinuteRazJeden()
		{
			StartZalogowany();
			Tap("pracaOff.png");
			Tap("Twój status");
			Tap("a3.png");
			Ekran("JAZDA");
			// Waits up to 75 seconds because the statuses go out as one batch; the batch must hold
			// 0 from starting work and 1 from JAZDA.
			var wyslane = Czekaj(() => { lock (Serwer) return Serwer.Statuses.ToArray(); }, s => s.Length > 0, 75);
			Assert.Equal(new[] { 0, 1 }, wyslane.Select(s => (int)s["status"]));
			Assert.All(wyslane, s => Assert.Equal(7, (int)s["IdKierowcy"]));
			// After the upload each local row must be flagged wyslany, which is polled because it
			// happens after the server answers.
			Czekaj(() => App.Database.database.Table<ModelStatusy>().ToListAsync().Result, s => s.All(x => x.wyslany));
		}

		[Fact]
		public void TloZapisujeCzas()
		{
			StartZalogowany();
			Tap("pracaOff.png");
			Phone.Home();
			// Going to the background must store the current time in yyyy-MM-dd HH:mm:ss form.
			var zapisany = DateTime.ParseExact(Helpers.Settings.LastStatusTime, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
			Assert.True(DateTime.Now - zapisany < TimeSpan.FromMinutes(1));
		}

		[Fact]
		public void PracaOtwartaPonadPiecGodzinZamknietaPrzyStarcie()
		{
			// The last position time for the second start, six hours back.
			var ostatni = DateTime.Now.AddHours(-6);
			Zalogowany();
			// Work started eight hours ago, with status 1 (JAZDA) set seven hours ago.
			Helpers.Settings.Praca = DateTime.Now.AddHours(-8).ToString("yyyy-MM-dd HH:mm:ss");
			Helpers.Settings.StatusId = 1;
			Helpers.Settings.StatusTime = DateTime.Now.AddHours(-7).ToString("yyyy-MM-dd HH:mm:ss");
			// a position an hour ago: the work stays open
			Helpers.Settings.LastStatusTime = DateTime.Now.AddHours(-1).ToString("yyyy-MM-dd HH:mm:ss");
			ZLokalizacja();
			Start();
			Ekran("ZAKOŃCZ PRACĘ");

			Phone.Quit();
			// With the last position six hours back instead of one, Start closes the work: the
			// work end event, StatusTime and the single -1 status row all carry that position's
			// time, not the current one.
			Helpers.Settings.LastStatusTime = ostatni.ToString("yyyy-MM-dd HH:mm:ss");
			Start();
			Assert.Contains("WOLNE", Ekran("START PRACA"));
			Assert.Equal("work end 3/7/" + ostatni.ToString("yyyyMMddHHmmss"), Czekaj(Zdarzenia, z => z.Length == 1).Single());
			Assert.Equal(ostatni.ToString("yyyy-MM-dd HH:mm:ss"), Helpers.Settings.StatusTime);
			var status = App.Database.database.Table<ModelStatusy>().ToListAsync().Result.Single();
			Assert.Equal(-1, status.status);
			Assert.Equal(ostatni.ToString("yyyy-MM-dd HH:mm:ss"), status.czas.ToString("yyyy-MM-dd HH:mm:ss"));
		}

		[Fact]
		public void NowyDzienPozaPracaCzysciTabeleDnia()
		{
			Zalogowany();
			// StatusTime from yesterday with no work open: Start must empty the ModelLoc and
			// ModelStatusy rows inserted below.
			Helpers.Settings.StatusTime = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss");
			App.Database.database.InsertAsync(new ModelLoc { Country = "de" }).Wait();
			App.Database.database.InsertAsync(new ModelStatusy { status = 1 }).Wait();
			ZLokalizacja();
			Start();
			Ekran("START PRACA");
			Assert.Equal(0, App.Database.database.Table<ModelLoc>().CountAsync().Result);
			Assert.Equal(0, App.Database.database.Table<ModelStatusy>().CountAsync().Result);
		}
	}
}
