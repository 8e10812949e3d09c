/*
 * Keeps a local copy of the server's country list and a log of border crossings, and tracks which
 * crossings wait on a country's question. CheckCountry compares a new country with the latest
 * crossing, and a change is saved by DodajKraj and then passed to PytanieDoKraju, which fetches
 * the country from the server when it is not stored locally and sets status 0 when it has a
 * question. CheckCountryQuest counts the status 0 crossings that QuestCountry reports on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using ObraLio.Helpers;
using System.Net.Http;
using System.Threading.Tasks;

namespace ObraLio.Repo
{
	public class Countries
	{
		readonly dataBase db;

		HttpClient HttpClientData = new HttpClient();

		/// <summary>
		/// Number of crossings with status 0, set by CheckCountryQuest and read by QuestCountry; it
		/// stays 0 until that query finishes.
		/// </summary>
		int CountryCountQuest = 0;

		public ModelPrzejKraje ZmianStatusKraju;
		/// <summary>
		/// The last country looked up by PytanieDoKraju or GetCountryReq; GetCountryReq can leave
		/// it null when no countrymark matches.
		/// </summary>
		public ModelKraje Pytanie;

		public Countries()
		{
			db = App.Database;

			CheckCountryQuest();
		}

		public async void GetHttpData()
		{
			try
			{
				string Url = Helpers.Settings.Host + "/api/country/getcountries";
				string buffor = await HttpClientData.GetStringAsync(Url);
				// An empty body or the literal text null is skipped, so nothing is saved.
				if (!buffor.Equals("") && !buffor.Equals("null"))
				{
					List<ModelKraje> result = JsonConvert.DeserializeObject<List<ModelKraje>>(buffor);
					foreach (var Kraj in result)
					{
						// Matching by countrymark carries over the local id, so a country already
						// stored keeps its row; an unknown one gets id 0 and is added.
						var QueryResult = await db.database.Table<ModelKraje>().FirstOrDefaultAsync(e => e.countrymark == Kraj.countrymark);
						if (QueryResult != null)
						{
							Kraj.id = QueryResult.id;
						}
						else
						{
							Kraj.id = 0;
						}
						await db.SaveItemAsync(Kraj);
					}
				}
			}
			catch (Exception e)
			{
				
			}
		}

		public async Task GetHttpData(string country)
		{
			try
			{
				string Url = Helpers.Settings.Host + "/api/country/getcountry/" + country;
				string buffor = await HttpClientData.GetStringAsync(Url);
				if (!buffor.Equals("") && !buffor.Equals("null"))
				{
					
					ModelKraje result = JsonConvert.DeserializeObject<ModelKraje>(buffor);
					// The country is not stored locally yet, so the server's id is not a local key:
					// id 0 adds it as a new row.
					result.id = 0;
					await db.SaveItemAsync(result);

				}

			}
			catch (Exception e)
			{
				
			}

		
		}

		/*Po zmianie lokalizacji*/
		public async void CheckCountry(String country)
		{
			try
			{
				var InfoKraj = await db.database.Table<ModelPrzejKraje>().OrderByDescending(e => e.CzasPrzejazdu).FirstOrDefaultAsync();

				if (InfoKraj == null)
				{
					//Nie ma zadnej informacji o panstwie
					DodajKraj(country);

					return;
				}

				// The same country as the latest crossing records nothing, so only a change of
				// country adds a row.
				if (!InfoKraj.Kraj.Equals(country))
				{
					DodajKraj(country, InfoKraj.Kraj);
				}
			}
			catch (Exception e)
			{
				
			}
		}

		/// <summary>
		/// With no previous country, KrajPoprzeni is the country itself; the first fix in country X
		/// gives a crossing from X to X.
		/// </summary>
		async void DodajKraj(String Kraj, string PoprzedniKraj = "")
		{
			
			//Jezeli przekroczylo granic
			var infor = new ModelPrzejKraje()
			{
				KrajPoprzeni = (PoprzedniKraj != "") ? PoprzedniKraj : Kraj,
				Kraj = Kraj,
				CzasPrzejazdu = DateTime.Now,
				// No question waits (0) until PytanieDoKraju has found the country's question
				status = -1
			};



			await App.Database.SaveItemAsync(infor);
			PytanieDoKraju(infor);
		}

		async void PytanieDoKraju(ModelPrzejKraje Kraj)
		{

			var Znalazl = await db.database.Table<ModelKraje>().Where(e => e.countrymark.Equals(Kraj.Kraj)).FirstOrDefaultAsync();

			// If neither the local table nor the server has the country, status stays -1 and
			// Pytanie is left as it was.
			if (Znalazl == null)
			{
				// The fetch is awaited, so the lookup right after it finds the saved row.
				await GetHttpData(Kraj.Kraj);
				Znalazl = await db.database.Table<ModelKraje>().Where(e => e.countrymark.Equals(Kraj.Kraj)).FirstOrDefaultAsync();
			}


			if (Znalazl != null)
			{


				if (Znalazl.question != "" && Znalazl.question != null)
				{
					Kraj.status = 0;
				}
				else
				{
					Kraj.status = -1;
				}

				Pytanie = Znalazl;


				// Saved a second time, now with the status found here instead of the -1 from
				// DodajKraj's save.
				await db.SaveItemAsync(Kraj);
			}


		}


		/*
		 * Pobiera sobie kraj do odpowiedzi
		 * */
		public async void GetCountryReq(String Country)
		{
			// Looks up only when any country is stored; otherwise Pytanie keeps its value.
			var ExistC = await db.database.Table<ModelKraje>().CountAsync() > 0;
			if (ExistC)
			{
				Pytanie = await db.database.Table<ModelKraje>().Where(e => e.countrymark.Equals(Country)).FirstOrDefaultAsync();
			}
		}

		/*
		 * Sprawdza czy w kolejce oczekuje jakies do odawnienia
		 */
		public async void CheckCountryQuest()
		{
			try
			{
				// Both queries use the same filter: the count feeds QuestCountry, and the first
				// such crossing goes to ZmianStatusKraju.
				CountryCountQuest = await db.database.Table<ModelPrzejKraje>().Where(e => e.status == 0).CountAsync();

				ZmianStatusKraju = await db.database.Table<ModelPrzejKraje>().Where(e => e.status == 0).FirstOrDefaultAsync();
			}
			catch (Exception e)
			{
				
			}

		}

		public bool QuestCountry()
		{
			return CountryCountQuest > 0;
		}

	}
}
