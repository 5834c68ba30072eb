/*
 * Checks whether the device reports any network reachability before a webpage is opened.
 */
using UnityEngine;

public class InternetChecker
{
	[Localizable]
	public const string kInternetRequiredForBrowserErrorHeader = "Unable to open page";
	[Localizable]
	public const string kInternetRequiredForBrowserErrorBody = "You have to enable an internet connection in order to open this webpage.";
	[Localizable]
	public const string kOkKey = "Ok";
	
	public static bool TellMeIfTheresInternetAndShowAnAlertIfNot()
	{
		// Any state other than NotReachable counts as available, so carrier-only data passes.
		bool isInternetAvailable = Application.internetReachability != NetworkReachability.NotReachable;
		
		if (isInternetAvailable == false)
		{
			Debug.Log("No internet connection found, did not open webpage");
			return false;
		}
		
		return isInternetAvailable;
	}
}
