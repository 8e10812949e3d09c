using SQLite;

namespace ObraLio.Repo
{
	/// <summary>
	/// Kraj z serwera: znak kraju, powitanie i pytanie z odpowiedziami
	/// </summary>
	public class ModelKraje
	{
		[PrimaryKey, AutoIncrement]
		public int id { get; set; }
		public string countrymark { get; set; }
		public string welcometext { get; set; }
		public string question { get; set; }
		public string answer1 { get; set; }
		public string answer2 { get; set; }
		public string answer3 { get; set; }
		public string answer4 { get; set; }
	}
}
