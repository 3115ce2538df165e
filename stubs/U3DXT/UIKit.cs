// Stand-in for the U3DXT iOS plugin (UIKit bindings): an alert view and the delegate that hears its buttons.
// There is no iOS here, so nothing shows an alert; a caller (or a test) calls the delegate as iOS would.
namespace U3DXT.iOS.Native.UIKit
{
	public class UIAlertView
	{
	}

	public class UIAlertViewDelegate
	{
		public virtual void DidDismissWithButtonIndex(UIAlertView alertView, int buttonIndex)
		{
		}

		public virtual void Cancel(UIAlertView alertView)
		{
		}
	}
}

namespace U3DXT.iOS.Native.Extensions
{
	// Stand-in for the plugin's extension methods, none of which the game calls: a namespace only
	// exists for other assemblies when it holds a type.
	static class Placeholder
	{
	}
}
