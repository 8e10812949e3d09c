using System.Collections.Generic;
using System.Threading.Tasks;
using ObraLio.Repo;
using SQLite;

namespace ObraLio.Helpers
{
	/// <summary>
	/// Lokalna baza danych (localedata.db) z czterema tabelami aplikacji
	/// </summary>
	public class dataBase
	{
		public SQLiteAsyncConnection database;

		public dataBase(string path)
		{
			database = new SQLiteAsyncConnection(path);
			database.CreateTableAsync<ModelKraje>().Wait();
			database.CreateTableAsync<ModelPrzejKraje>().Wait();
			database.CreateTableAsync<ModelLoc>().Wait();
			database.CreateTableAsync<ModelStatusy>().Wait();
		}

		// Wiersz z kluczem jest aktualizowany, bez klucza (0) dodawany
		public Task<int> SaveItemAsync(ModelPrzejKraje item)
		{
			return item.ID != 0 ? database.UpdateAsync(item) : database.InsertAsync(item);
		}

		public Task<int> SaveItemAsync(ModelKraje item)
		{
			return item.id != 0 ? database.UpdateAsync(item) : database.InsertAsync(item);
		}

		// Przejechane kraje w kolejności czasu przejazdu
		public Task<List<ModelPrzejKraje>> PrzejechaneKraje()
		{
			return database.Table<ModelPrzejKraje>().OrderBy(e => e.CzasPrzejazdu).ToListAsync();
		}

		// Kraje do wyboru przy ręcznym dodawaniu przejazdu
		public Task<List<ModelKraje>> KrajePytania()
		{
			return database.Table<ModelKraje>().ToListAsync();
		}
	}
}
