/// <summary>
/// Shows a short toast message by passing the text to Device.ShowToast.
/// </summary>
public static class PopupManager
{
	public static void ShowToast(string text)
	{
		Device.ShowToast(text);
	}
}
