using UnityEngine;
using U3DXT.iOS.Native;
using U3DXT.iOS.Native.UIKit;
using System;


public class AlertViewDelegate : UIAlertViewDelegate
{	
	public Action OKCallback;
	
	public AlertViewDelegate(Action okCallback)
	{
		OKCallback = okCallback;
	}
	
	// this delegate is called when the alert view is dismissed, and gives the user the option to do various actions in response to the click
	public override void DidDismissWithButtonIndex(UIAlertView alertView, int buttonIndex)
	{
		Debug.Log("Clicked on button");
		if(OKCallback != null)
		{
			OKCallback();
			// Cleared after the first call, so the OK action runs at most once, even if dismissal
			// is reported again.
			OKCallback = null;
		}
	}
}
