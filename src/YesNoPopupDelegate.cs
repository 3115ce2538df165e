using UnityEngine;
using U3DXT.iOS.Native;
using U3DXT.iOS.Native.UIKit;
using System;


public class YesNoPopupDelegate : UIAlertViewDelegate
{	
	public Action OKCallback;
	public Action CancelCallback;
	
	public YesNoPopupDelegate(Action okCallback, Action cancelCallback)
	{
		OKCallback = okCallback;
		CancelCallback = cancelCallback;
	}
	
	/// <summary>
	/// Cancel and dismissal with index 0 share CancelCallback. Nulling it keeps it to one call.
	/// </summary>
	public override void Cancel(UIAlertView alertView)
	{
		Debug.Log("Clicked on Cancel Button");
		if(CancelCallback != null)
		{
			CancelCallback();
			CancelCallback = null;
		}
	}
	
	// this delegate is called when the alert view is dismissed, and gives the user the option to do various actions in response to the click
	public override void DidDismissWithButtonIndex(UIAlertView alertView, int buttonIndex)
	{
		switch (buttonIndex) 
		{
		// Index 0 maps to Cancel and 1 to OK. Any other index only logs.
		case 0:
			Debug.Log("Clicked on Cancel");
			if(CancelCallback != null)
			{
				CancelCallback();
				CancelCallback = null;
			}
			break;
		case 1:
			Debug.Log("Clicked on OK");
			if(OKCallback != null)
			{
				OKCallback();
				OKCallback = null;
			}
			break;
		default:
			Debug.Log("Clicked on ... ?");
			break;				
		}
	}
}
