// Stand-in for the ad service: no ad is ever shown.
using UnityEngine;

public static class AMMobInterstitialManager {
    public static bool setInterstitialListener() {
        return false;
    }

    public static void showMandatoryInterstitial() {
        Debug.Log("Ad stand-in: no interstitial is shown");
    }

    // The app quits once an exit ad closes; here no ad is shown, so it quits at once.
    public static void showInterstitialOnExit() {
        Debug.Log("Ad stand-in: no exit interstitial is shown");
        Application.Quit();
    }
}
