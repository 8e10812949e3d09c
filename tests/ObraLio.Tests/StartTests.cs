/*
 * Tests what Start leads to: the login page or the main page, logging in by NIP and driver ID
 * against the server's drivers, the update notice when the server has a newer version, the country
 * list download, and Back on the main page.
 */
using System.Linq;
using System.Threading;
using ObraLio.Helpers;
using ObraLio.Repo;
using Xunit;

namespace ObraLio.Tests
{
	public class StartTests : TestTelefonu
	{
		[Fact]
		public void NowyTelefonPokazujeLogowanieAZapamietanyLoginWidokGlowny()
		{
			ZLokalizacja();
			Start();
			Ekran("(logowanie)");
			Assert.DoesNotContain("START PRACA", Phone.Screen());

			Zalogowany();
			// The settings survive Quit, so the next Start skips the login page.
			Phone.Quit();
			Start();
			Ekran("Dzień dobry, Jan Kowalski");
			Assert.DoesNotContain("(logowanie)", Phone.Screen());
		}

		[Fact]
		public void LogowanieNipIIdKierowcy()
		{
			ZLokalizacja();
			Start();
			Phone.Type("NIP firmy", "5260250274");
			Phone.Type("ID kierowcy", "999");
			Tap("logowanie");
			// A fixed wait, because a rejected login leaves the screen as it was and gives nothing
			// to poll for.
			Thread.Sleep(1000);
			Ekran("(logowanie)");
			// IdKierowcy stays 0 after the rejected login.
			Assert.Equal(0, Helpers.Settings.IdKierowcy);

			Phone.Type("ID kierowcy", "");
			Tap("logowanie");
			Thread.Sleep(1000);
			Ekran("(logowanie)");

			Phone.Type("ID kierowcy", "102");
			Tap("logowanie");
			Ekran("Dzień dobry, Anna Nowak");
			// 8 and 3 come from the server's driver entry for ID 102.
			Assert.Equal(8, Helpers.Settings.IdKierowcy);
			Assert.Equal(3, Helpers.Settings.IdFirmy);
			Assert.Equal("5260250274", Helpers.Settings.NipFirmy);
		}

		[Fact]
		public void NowszaWersjaNaSerwerzeWNaglowku()
		{
			ZLokalizacja();
			Zalogowany();
			// no network at start: the app goes on without the version
			Helpers.Settings.Host = Serwer.Url + "/brak";
			Start();
			Thread.Sleep(1000);
			Ekran("Dzień dobry, Jan Kowalski");

			Phone.Quit();
			Helpers.Settings.Host = Serwer.Url;
			// The constructor sets Version to 1, and version 2 must bring the update notice.
			lock (Serwer)
				Serwer.Version = 2;
			Start();
			Ekran("Aplikacja wymaga aktualizacji");
		}

		[Fact]
		public void ListaKrajowPobieranaPrzyStarcie()
		{
			ZLokalizacja();
			Start();
			var kraje = Czekaj(() => App.Database.KrajePytania().Result, k => k.Count == 3);
			// Order is not checked, so the country marks are sorted before comparing.
			Assert.Equal(new[] { "cz", "de", "pl" }, kraje.Select(k => k.countrymark).OrderBy(k => k));
			Assert.Equal("Określ cel przejazdu", kraje.Single(k => k.countrymark == "de").question);
		}

		[Fact]
		public void PrzyciskWsteczNaStronieGlownejPochloniety()
		{
			ZLokalizacja();
			Zalogowany();
			Start();
			Ekran("START PRACA");
			Phone.Back();
			// Back on the main page must leave it shown.
			Ekran("START PRACA");
		}
	}
}
