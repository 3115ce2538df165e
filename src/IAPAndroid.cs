using UnityEngine;

// Google Play billing.
public class IAPAndroid : MonoBehaviour
{
	// False unless the item is owned.
	public bool ConsumeItem(string sku)
	{
		// The result is AppStore.Consume's for the same sku.
		return AppStore.Consume(sku);
	}
}
