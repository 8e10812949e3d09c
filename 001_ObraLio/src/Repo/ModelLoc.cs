/*
 * A row of the local SQLite table of GPS readings. The database assigns id on insert, and
 * StatusyDane.ZapiszStanPozycjiGPS fills every field except verApp and gpsperm.
 */
using System;
using SQLite;

namespace ObraLio.Repo
{
	/// <summary>
	/// Pozycja GPS kierowcy, wysyłana na serwer i zapisywana lokalnie
	/// </summary>
	public class ModelLoc
	{
		[PrimaryKey, AutoIncrement]
		public int id { get; set; }
		public double Altitude { get; set; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public int CompanyId { get; set; }
		public string Country { get; set; }
		public bool Delegation { get; set; }
		public double Speed { get; set; }
		public int Status { get; set; }
		public int UserId { get; set; }
		public int verApp { get; set; }
		public bool gpsperm { get; set; }
		public DateTime CreatedAt { get; set; }
	}
}
