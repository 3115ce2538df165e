/*
 * Placeholder indicator: Show ignores its message and Hide does nothing.
 */
using UnityEngine;

public class GenericActivityIndicator {
	public void Show (string message){
	}

	public void Hide () {
	}
}
