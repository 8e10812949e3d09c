/*
 * Records driver statuses locally and sends them to the server, reports work and delegation events
 * by GET requests, and reads the GPS position. dodajStatus stores a status as unsent and makes it
 * current in Settings, and a later sendPack posts all unsent rows in one request. readGPSPos hands
 * its result to subscribers through one of two events. Every request takes the host, company id
 * and driver id from Settings.
 */
using System;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;

namespace ObraLio.Repo
{
	/// <summary>
	/// Statusy kierowcy, praca, delegacja i odczyt pozycji GPS; wymiana z serwerem
	/// </summary>
	public class StatusyDane
	{
		public delegate void PosEventHandler(StatusyDane sender, Position p);
		public delegate void NoGPSEventHandler(StatusyDane sender);

		public event PosEventHandler readPositionHandle;
		public event NoGPSEventHandler noGPSPositionHandle;

		/// <summary>
		/// This format holds a 24-hour time with seconds, for Settings.StatusTime.
		/// </summary>
		const string czasFormat = "yyyy-MM-dd HH:mm:ss";
		HttpClient HttpClientData = new HttpClient();

		public StatusyDane()
		{
			// Every request from this instance gives up after 5 seconds, and the catch blocks
			// below swallow the failure.
			HttpClientData.Timeout = TimeSpan.FromSeconds(5);
		}

		public bool CzyJestWPracy()
		{
			return !Helpers.Settings.Praca.Equals("");
		}

		/*Zapisuje status jako niewysłany i ustawia go jako bieżący*/
		public void dodajStatus(int status, string country, DateTime? czas)
		{
			var czasStatusu = czas ?? DateTime.Now;
			// Wait blocks until the row is stored, so a sendPack started after this call already
			// finds the row.
			App.Database.database.InsertAsync(new ModelStatusy()
			{
				status = status,
				country = country,
				czas = czasStatusu,
				IdKierowcy = Helpers.Settings.IdKierowcy,
				IdFirmy = Helpers.Settings.IdFirmy,
				wyslany = false
			}).Wait();
			Helpers.Settings.StatusId = status;
			Helpers.Settings.StatusTime = czasStatusu.ToString(czasFormat);
		}

		/*Wysyła niewysłane statusy w jednej paczce*/
		public async void sendPack()
		{
			try
			{
				// Only rows not yet accepted are sent, and an empty list sends no request at all.
				var paczka = await App.Database.database.Table<ModelStatusy>().Where(e => !e.wyslany).ToListAsync();
				if (paczka.Count == 0)
					return;

				var jsondata = new StringContent(JsonConvert.SerializeObject(paczka), Encoding.UTF8, "application/json");
				var response = await HttpClientData.PostAsync(Helpers.Settings.Host + "/api/status/addstatuses", jsondata);
				// Rows are marked as sent only after a success status code. A failure or an
				// exception leaves them unsent, so the next call sends them again.
				if (response.IsSuccessStatusCode)
				{
					foreach (var status in paczka)
						status.wyslany = true;
					await App.Database.database.UpdateAllAsync(paczka);
				}
			}
			catch (Exception e)
			{
			}
		}

		public void KoniecPracy(DateTime? czas = null)
		{
			// A null time means now, written as 14 digits with no separators.
			Wyslij("/api/work/end/", (czas ?? DateTime.Now).ToString("yyyyMMddHHmmss"));
		}

		public void DelegacjaStart(string czas)
		{
			// The time string is passed on as the caller gives it, so the caller must format it.
			Wyslij("/api/delegation/start/", czas);
		}

		public void DelegacjaKoniec()
		{
			Wyslij("/api/delegation/end/", DateTime.Now.ToString("yyyyMMddHHmmss"));
		}

		async void Wyslij(string sciezka, string czas)
		{
			try
			{
				// For company 7 and driver 12 this requests Host + "/api/work/end/7/12/" followed
				// by the time.
				await HttpClientData.GetStringAsync(Helpers.Settings.Host + sciezka + Helpers.Settings.IdFirmy + "/" + Helpers.Settings.IdKierowcy + "/" + czas);
			}
			catch (Exception e)
			{
			}
		}

		/*Odczyt pozycji GPS; bez odczytu zgłasza brak sygnału*/
		public async void readGPSPos()
		{
			Position pozycja = null;
			try
			{
				// An exception or a timeout leaves pozycja null, which leads to the no-GPS event.
				pozycja = await CrossGeolocator.Current.GetPositionAsync(TimeSpan.FromSeconds(5));
			}
			catch (Exception e)
			{
			}

			// Each call raises exactly one of the two events, and nothing happens if that event
			// has no subscriber.
			if (pozycja != null)
				readPositionHandle?.Invoke(this, pozycja);
			else
				noGPSPositionHandle?.Invoke(this);
		}

		public void ZapiszStanPozycjiGPS(string country, Position p)
		{
			// The insert is not awaited. Delegation is true whenever Settings.Delegacja is
			// non-empty.
			App.Database.database.InsertAsync(new ModelLoc()
			{
				Altitude = p.Altitude,
				Latitude = p.Latitude,
				Longitude = p.Longitude,
				Speed = p.Speed,
				Country = country,
				Status = Helpers.Settings.StatusId,
				CompanyId = Helpers.Settings.IdFirmy,
				UserId = Helpers.Settings.IdKierowcy,
				Delegation = Helpers.Settings.Delegacja != "",
				CreatedAt = DateTime.Now
			});
		}
	}
}
