using System;
using SQLite;

namespace ObraLio.Repo
{
	/// <summary>
	/// Przejazd granicy: kraj, poprzedni kraj, czas, stan pytania (0 czeka, 1 odpowiedziane, -1 bez pytania) i odpowiedź
	/// </summary>
	public class ModelPrzejKraje
	{
		[PrimaryKey, AutoIncrement]
		public int ID { get; set; }
		public string Kraj { get; set; }
		public string KrajPoprzeni { get; set; }
		public DateTime CzasPrzejazdu { get; set; }
		public int status { get; set; }
		public int Odpowiedz { get; set; }
	}
}
