namespace ObraLio
{
	/// <summary>
	/// Usługi telefonu, które dostarcza projekt Android (DependencyService)
	/// </summary>
	public interface IDependencyApp
	{
		string getSystem();
		int GetVersion();
		bool LocalizationPermission();
	}
}
