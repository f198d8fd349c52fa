// Stand-in for the Etcetera plugin's Android calls: the device alert (kept here while it shows,
// printed, and answered by the player's input or a test) and the web view (logged: no browser).
using UnityEngine;

public static class EtceteraAndroid
{
	// The alert that is showing: its title, message and button labels (null when none shows).
	public static string alertTitle { get; private set; }
	public static string alertMessage { get; private set; }
	public static string[] alertButtons { get; private set; }
	public static bool alertShowing { get { return alertButtons != null; } }

	public static void showAlert(string title, string message, string positiveButton, string negativeButton)
	{
		alertTitle = title;
		alertMessage = message;
		alertButtons = new string[] { positiveButton, negativeButton };
		Debug.Log("[alert] " + title + ": " + message + " [" + positiveButton + "] [" + negativeButton + "]");
	}

	public static void showCustomWebView(string url, bool disableTitle, bool disableBackButton)
	{
		Debug.Log("[webview] " + url);
	}

	// Player and tests: presses the showing alert's button of that label; the answer arrives on
	// the next frame. False when no alert shows or it has no such button.
	public static bool answerAlert(string label)
	{
		if (!alertShowing || System.Array.IndexOf(alertButtons, label) < 0) return false;
		Close();
		Host.Post(() => EtceteraAndroidManager.RaiseButtonClicked(label));
		return true;
	}

	// Player and tests: dismisses the showing alert (the back key); the answer arrives on the next frame.
	public static bool cancelAlert()
	{
		if (!alertShowing) return false;
		Close();
		Host.Post(EtceteraAndroidManager.RaiseCancelled);
		return true;
	}

	static void Close()
	{
		alertTitle = alertMessage = null;
		alertButtons = null;
	}
}
