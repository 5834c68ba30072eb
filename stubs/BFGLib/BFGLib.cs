// Stand-in for the Big Fish Games SDK bridge (BFGLib): no store or web service can be reached here,
// so every call is logged and answered as a service with no connection would answer it.
using UnityEngine;

public static class BFGLib
{
	static bool s_rateCanceled;

	public static bool CanShowMainMenuRateButton { get { return !s_rateCanceled; } }

	public static void LogMainMenuShown() { Log("LogMainMenuShown"); }
	public static void LogOptionsShown() { Log("LogOptionsShown"); }
	public static void LogTellAFriendTapped() { Log("LogTellAFriendTapped"); }
	public static void LogRateMainMenuCanceled() { s_rateCanceled = true; Log("LogRateMainMenuCanceled"); }

	public static void SendFriendTell() { Unreachable("SendFriendTell"); }
	public static void ShowMoreGames() { Unreachable("ShowMoreGames"); }
	public static void ShowPrivacyPolicy() { Unreachable("ShowPrivacyPolicy"); }
	public static void ShowSupport() { Unreachable("ShowSupport"); }
	public static void ShowTermsOfUse() { Unreachable("ShowTermsOfUse"); }

	internal static void Reset() { s_rateCanceled = false; }

	static void Log(string call) { Debug.Log("BFGLib: " + call); }
	static void Unreachable(string call) { Debug.LogWarning("BFGLib: " + call + " not shown: no connection"); }
}
