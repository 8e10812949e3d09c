using System;
using SQLite;

namespace ObraLio.Repo
{
	/// <summary>
	/// Zapisany status kierowcy; wyslany mówi, czy serwer go już przyjął
	/// </summary>
	public class ModelStatusy
	{
		[PrimaryKey, AutoIncrement]
		public int id { get; set; }
		public int status { get; set; }
		public string country { get; set; }
		public DateTime czas { get; set; }
		public int IdKierowcy { get; set; }
		public int IdFirmy { get; set; }
		public bool wyslany { get; set; }
	}
}
