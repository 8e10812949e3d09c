/*
 * Tests the list of crossed countries opened through icoChlopekNag.png: its order, removing a row,
 * adding a country by hand, and the settings page. StartZPrzejazdami saves two crossings before
 * Start, cz at 8:00 and de at 10:00 today. Numer reads the [n] a target gets on the screen, so
 * that a row or picker without a usable name can be tapped or typed into by its number.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using ObraLio.Repo;
using Xunit;

namespace ObraLio.Tests
{
	public class KrajeTests : TestTelefonu
	{
		static readonly DateTime Dzis = DateTime.Today;

		void StartZPrzejazdami()
		{
			App.Database.SaveItemAsync(new ModelPrzejKraje { Kraj = "de", KrajPoprzeni = "cz", CzasPrzejazdu = Dzis.AddHours(10), status = 1 }).Wait();
			App.Database.SaveItemAsync(new ModelPrzejKraje { Kraj = "cz", KrajPoprzeni = "pl", CzasPrzejazdu = Dzis.AddHours(8), status = 1 }).Wait();
			ZLokalizacja();
			Zalogowany();
			Start();
			Tap("icoChlopekNag.png");
		}

		/// <summary>
		/// Gives an empty string when no "[n] " is followed by that text on the screen.
		/// </summary>
		static string Numer(string ekran, string wiersz) => Regex.Match(ekran, @"\[(\d+)\] " + Regex.Escape(wiersz)).Groups[1].Value;

		[Fact]
		public void ListaPrzejechanychKrajowWKolejnosciCzasu()
		{
			StartZPrzejazdami();
			var ekran = Ekran("Przejechane kraje");
			// cz (8:00) comes before de (10:00) even though de was saved first, so the list
			// follows crossing time.
			Assert.True(ekran.IndexOf("<rcz.png>") < ekran.IndexOf("<rde.png>"));
			Assert.Contains(Dzis.AddHours(8).ToString(), ekran);
			Tap("Wstecz");
			Assert.DoesNotContain("Przejechane kraje", Ekran("START PRACA"));
		}

		[Fact]
		public void UsuniecieKraju()
		{
			StartZPrzejazdami();
			var ekran = Ekran("<rde.png>");
			// Every row has a (-) button, and Regex.Match takes the first one, which belongs to
			// the cz row listed first.
			Tap(Numer(ekran, "(-)"));
			Assert.Contains("<rde.png>", Czekaj(Phone.Screen, e => !e.Contains("<rcz.png>")));
			Assert.Equal("de", App.Database.PrzejechaneKraje().Result.Single().Kraj);
		}

		[Fact]
		public void DodanieKrajuRecznie()
		{
			StartZPrzejazdami();
			Ekran("Przejechane kraje");
			// Waits until the three countries from the server's data are stored, so that de and pl
			// can be picked below.
			Czekaj(() => App.Database.KrajePytania().Result.Count, n => n == 3);
			Tap("+");
			var ekran = Ekran("Dodaj do listy");
			Tap("Dodaj do listy");
			Ekran("Dodaj Kraj");
			Tap("de");
			// The pickers have no name, so their numbers are taken from the screen read earlier;
			// an empty result means the typing succeeded.
			Assert.Equal("", Phone.Type(Numer(ekran, "data:"), "2026-11-30"));
			Assert.Equal("", Phone.Type(Numer(ekran, "czas:"), "06:45"));
			Tap("Dodaj do listy");
			Ekran("START PRACA");
			var dodany = App.Database.PrzejechaneKraje().Result.First();
			Assert.Equal((new DateTime(2026, 11, 30, 6, 45, 0), "de", 0), (dodany.CzasPrzejazdu, dodany.Kraj, dodany.status));

			Tap("icoChlopekNag.png");
			Ekran("Przejechane kraje");
			Tap("+");
			Ekran("Dodaj do listy");
			Tap("pl");
			Tap("Dodaj do listy");
			Ekran("START PRACA");
			// The crossing added by hand for de got status 0, while pl, the Phone.Country every
			// test starts with, gets -1.
			Assert.Equal(-1, App.Database.PrzejechaneKraje().Result.Single(p => p.Kraj == "pl").status);
		}

		[Fact]
		public void UstawieniaPokazujaIZapisujaNipIKierowce()
		{
			ZLokalizacja();
			Zalogowany();
			Start();
			Tap("Ustawienia");
			var ekran = Ekran("(Zapisz Ustawienia)");
			// Entries render as [placeholder] followed by their text.
			Assert.Contains("[NIP firmy] 5260250274", ekran);
			Assert.Contains("[ID kierowcy] 101", ekran);
			Phone.Type("NIP firmy", "7010002137");
			Phone.Type("ID kierowcy", "202");
			Tap("Zapisz Ustawienia");
			Ekran("START PRACA");
			Assert.Equal(("7010002137", "202"), (Helpers.Settings.NipFirmy, Helpers.Settings.UserCode));
		}
	}
}
