// Stand-in for the IronSource SDK (rewarded videos): a plain stand-in written from the caller
// (ADController). No video is played; showing one raises the SDK's events in order.
using System;

/// <summary>
/// The SDK's agent: a rewarded video is available once init has run.
/// </summary>
public class IronSource
{
    public static readonly IronSource Agent = new IronSource();

    bool initialised;

    public void setUserId(string userId)
    {
    }

    public void init(string appKey, params string[] adUnits)
    {
        initialised = true;
        IronSourceEvents.RaiseAvailabilityChanged(true);
    }

    public void shouldTrackNetworkState(bool track)
    {
    }

    public void validateIntegration()
    {
    }

    public bool isRewardedVideoAvailable()
    {
        return initialised;
    }

    /// <summary>
    /// Before init the show fails; after it, the video is opened, started, ended, rewarded and closed.
    /// </summary>
    public void showRewardedVideo()
    {
        if (!initialised)
        {
            IronSourceEvents.RaiseShowFailed(new IronSourceError("rewarded video not available"));
            return;
        }
        UnityEngine.Debug.Log("IronSource: rewarded video shown");
        IronSourceEvents.RaiseShown(new IronSourcePlacement());
    }

    public void onApplicationPause(bool isPaused)
    {
    }

    /// <summary>
    /// Drops the events' subscribers and forgets init (called by Host.Reset).
    /// </summary>
    internal static void Reset()
    {
        Agent.initialised = false;
        IronSourceEvents.Clear();
    }
}

public static class IronSourceAdUnits
{
    public const string REWARDED_VIDEO = "rewardedvideo";
}

/// <summary>
/// The rewarded video events that ADController subscribes.
/// </summary>
public static class IronSourceEvents
{
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static event Action onRewardedVideoAdStartedEvent;
    public static event Action onRewardedVideoAdEndedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;

    internal static void RaiseAvailabilityChanged(bool available)
    {
        onRewardedVideoAvailabilityChangedEvent?.Invoke(available);
    }

    internal static void RaiseShowFailed(IronSourceError error)
    {
        onRewardedVideoAdShowFailedEvent?.Invoke(error);
    }

    internal static void RaiseShown(IronSourcePlacement placement)
    {
        onRewardedVideoAdOpenedEvent?.Invoke();
        onRewardedVideoAdStartedEvent?.Invoke();
        onRewardedVideoAdEndedEvent?.Invoke();
        onRewardedVideoAdRewardedEvent?.Invoke(placement);
        onRewardedVideoAdClosedEvent?.Invoke();
    }

    internal static void Clear()
    {
        onRewardedVideoAdOpenedEvent = null;
        onRewardedVideoAdClosedEvent = null;
        onRewardedVideoAvailabilityChangedEvent = null;
        onRewardedVideoAdStartedEvent = null;
        onRewardedVideoAdEndedEvent = null;
        onRewardedVideoAdRewardedEvent = null;
        onRewardedVideoAdShowFailedEvent = null;
    }
}

public class IronSourcePlacement
{
}

public class IronSourceError
{
    public readonly string description;

    public IronSourceError(string description)
    {
        this.description = description;
    }
}
