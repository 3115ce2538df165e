// The in-app purchases' manager.
public class IAPManager : SingletonManager<IAPManager>
{
	/// <summary>
	/// The ids go to AppStore as given.
	/// </summary>
	public void RegisterItems(string[] productIds)
	{
		AppStore.RegisterItems(productIds);
	}
}
