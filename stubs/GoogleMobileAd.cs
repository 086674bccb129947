// Stand-in for the GoogleMobileAd plug-in (interstitials): a plain stand-in written from the caller
// (ADController). No ad is fetched; loading and showing only raise the events.
using System;

/// <summary>
/// Interstitial ads: Load raises OnInterstitialLoaded, Show raises OnInterstitialOpened then OnInterstitialClosed.
/// </summary>
public static class GoogleMobileAd
{
    public static event Action OnInterstitialLoaded;
    public static event Action OnInterstitialOpened;
    public static event Action OnInterstitialClosed;

    public static void Init()
    {
    }

    public static void LoadInterstitialAd()
    {
        OnInterstitialLoaded?.Invoke();
    }

    public static void ShowInterstitialAd()
    {
        UnityEngine.Debug.Log("GoogleMobileAd: interstitial shown");
        OnInterstitialOpened?.Invoke();
        OnInterstitialClosed?.Invoke();
    }

    /// <summary>
    /// Drops every subscriber (called by Host.Reset).
    /// </summary>
    internal static void Reset()
    {
        OnInterstitialLoaded = null;
        OnInterstitialOpened = null;
        OnInterstitialClosed = null;
    }
}
