/*
 * Tests database and status rules directly, mostly without Start. SaveItemAsync must insert an
 * item without a key and update one that has a key, dodajStatus must set the current status and
 * queue an unsent row, and sendPack must leave rows unsent when the server answers 404.
 */
using System;
using System.Linq;
using ObraLio.Repo;
using Xunit;

namespace ObraLio.Tests
{
	public class RegulyTests : TestTelefonu
	{
		[Fact]
		public void SaveItemAsyncWstawiaBezKluczaAktualizujeZKluczem()
		{
			var przejazd = new ModelPrzejKraje { Kraj = "de", CzasPrzejazdu = DateTime.Today };
			App.Database.SaveItemAsync(przejazd).Wait();
			// The key is filled in on the object itself after the insert, so the second save
			// updates it; Single proves that no second row appeared.
			Assert.NotEqual(0, przejazd.ID);
			przejazd.Odpowiedz = 3;
			App.Database.SaveItemAsync(przejazd).Wait();
			Assert.Equal(3, App.Database.PrzejechaneKraje().Result.Single().Odpowiedz);

			var kraj = new ModelKraje { countrymark = "cz" };
			App.Database.SaveItemAsync(kraj).Wait();
			kraj.question = "Cel?";
			App.Database.SaveItemAsync(kraj).Wait();
			// The same check for ModelKraje: still one row after two saves.
			Assert.Equal("Cel?", App.Database.KrajePytania().Result.Single().question);
		}

		[Fact]
		public void DodajStatusUstawiaBiezacyIKolejkujeNiewyslany()
		{
			Zalogowany();
			var czas = new DateTime(2026, 12, 1, 7, 30, 0);
			new StatusyDane().dodajStatus(2, "de", czas);
			// StatusTime is kept as yyyy-MM-dd HH:mm:ss text; the 7 and 3 in the row come from
			// Zalogowany.
			Assert.Equal((2, "2026-12-01 07:30:00"), (Helpers.Settings.StatusId, Helpers.Settings.StatusTime));
			var status = App.Database.database.Table<ModelStatusy>().ToListAsync().Result.Single();
			Assert.Equal((2, "de", czas, 7, 3, false), (status.status, status.country, status.czas, status.IdKierowcy, status.IdFirmy, status.wyslany));
		}

		[Fact]
		public void PaczkaBezOdpowiedziSerweraZostajeDoWyslania()
		{
			Zalogowany();
			var statusy = new StatusyDane();
			statusy.dodajStatus(0, "pl", null);
			// Every path under /brak matches no route in CompanyServer.Answer and gets 404.
			Helpers.Settings.Host = Serwer.Url + "/brak";
			statusy.sendPack();
			// A fixed wait, since a failed upload leaves nothing that changes and could be polled.
			System.Threading.Thread.Sleep(1000);
			Assert.False(App.Database.database.Table<ModelStatusy>().ToListAsync().Result.Single().wyslany);

			Helpers.Settings.Host = Serwer.Url;
			statusy.sendPack();
			Czekaj(() => App.Database.database.Table<ModelStatusy>().ToListAsync().Result.Single().wyslany, w => w);
			// Exactly one status on the server: the failed attempt delivered nothing.
			lock (Serwer)
				Assert.Single(Serwer.Statuses);
		}
	}
}
