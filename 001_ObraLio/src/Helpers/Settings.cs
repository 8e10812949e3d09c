/*
 * Stores the app's settings as string key-value pairs in one JSON file in the local application
 * data folder, so they survive restarts. Each property getter loads the whole file and returns the
 * stored value or the property's default. Each setter loads the file, changes one key and rewrites
 * the file, all under one lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace ObraLio.Helpers
{
	/// <summary>
	/// Ustawienia aplikacji, zapisane w jednym pliku obok localedata.db, więc przetrwają restart
	/// </summary>
	public static class Settings
	{
		/// <summary>
		/// Serialises every file access within this process, so the load-change-save in Zapisz
		/// cannot drop a key that another thread saved in between.
		/// </summary>
		static readonly object blokada = new object();

		/// <summary>
		/// The keys stored in this file are the property names, taken with nameof.
		/// </summary>
		static string Plik => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "settings.json");

		static Dictionary<string, string> Wczytaj()
		{
			// A missing file reads as an empty dictionary, so every property then returns its
			// default.
			return File.Exists(Plik) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(Plik)) : new Dictionary<string, string>();
		}

		static string Pobierz(string klucz, string domyslna)
		{
			lock (blokada)
			{
				return Wczytaj().TryGetValue(klucz, out var wartosc) ? wartosc : domyslna;
			}
		}

		static void Zapisz(string klucz, string wartosc)
		{
			lock (blokada)
			{
				var dane = Wczytaj();
				// Adds the key or overwrites its old value, and every other stored key is written
				// back unchanged.
				dane[klucz] = wartosc;
				// Creates the folder before the first write and does nothing when it already
				// exists.
				Directory.CreateDirectory(Path.GetDirectoryName(Plik));
				File.WriteAllText(Plik, JsonConvert.SerializeObject(dane));
			}
		}

		/// <summary>
		/// The default is empty, and StatusyDane.CzyJestWPracy counts any non-empty value as being
		/// at work.
		/// </summary>
		public static string Praca { get { return Pobierz(nameof(Praca), ""); } set { Zapisz(nameof(Praca), value); } }
		public static string Delegacja { get { return Pobierz(nameof(Delegacja), ""); } set { Zapisz(nameof(Delegacja), value); } }
		public static string StatusTime { get { return Pobierz(nameof(StatusTime), ""); } set { Zapisz(nameof(StatusTime), value); } }
		public static string LastStatusTime { get { return Pobierz(nameof(LastStatusTime), ""); } set { Zapisz(nameof(LastStatusTime), value); } }
		public static string ImieKierowcy { get { return Pobierz(nameof(ImieKierowcy), ""); } set { Zapisz(nameof(ImieKierowcy), value); } }
		public static string NipFirmy { get { return Pobierz(nameof(NipFirmy), ""); } set { Zapisz(nameof(NipFirmy), value); } }
		public static string UserCode { get { return Pobierz(nameof(UserCode), ""); } set { Zapisz(nameof(UserCode), value); } }
		// Adres serwera firmy; domyślnie serwer zastępczy na tej maszynie
		public static string Host { get { return Pobierz(nameof(Host), "http://127.0.0.1:5080"); } set { Zapisz(nameof(Host), value); } }

		// -1 oznacza brak pracy
		public static int StatusId { get { return int.Parse(Pobierz(nameof(StatusId), "-1")); } set { Zapisz(nameof(StatusId), value.ToString()); } }
		/// <summary>
		/// Integers are kept as decimal text: setting 12 stores "12", which int.Parse reads back,
		/// and an unset key gives 0.
		/// </summary>
		public static int IdFirmy { get { return int.Parse(Pobierz(nameof(IdFirmy), "0")); } set { Zapisz(nameof(IdFirmy), value.ToString()); } }
		public static int IdKierowcy { get { return int.Parse(Pobierz(nameof(IdKierowcy), "0")); } set { Zapisz(nameof(IdKierowcy), value.ToString()); } }
	}
}
