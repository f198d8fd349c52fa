// Stand-in for the Etcetera plugin's Android event hub: the device alert's answers.
using System;

public static class EtceteraAndroidManager
{
	public static event Action<string> alertButtonClickedEvent;
	public static event Action alertCancelledEvent;

	internal static void RaiseButtonClicked(string label)
	{
		if (alertButtonClickedEvent != null) alertButtonClickedEvent(label);
	}

	internal static void RaiseCancelled()
	{
		if (alertCancelledEvent != null) alertCancelledEvent();
	}
}
