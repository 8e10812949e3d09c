namespace ObraLio.Repo
{
	/// <summary>
	/// Kierowca zwrócony przez serwer przy logowaniu
	/// </summary>
	public class Driver
	{
		public int id { get; set; }
		public int companyId { get; set; }
		public string name { get; set; }
		public string usercode { get; set; }
	}
}
