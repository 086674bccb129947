/*
 * Keeps one persistent object that runs both ad flows: interstitials between games and IronSource
 * rewarded videos. Start sets up the Google Mobile Ad wrapper and IronSource, subscribes the
 * handlers, asks for the first interstitial and then loads Lobby. interstitialLoaded is set by the
 * loaded callback and cleared on open, and ShowAd reads it to choose between showing an ad and
 * going straight on. Closing an interstitial resets adButtonClick and timeScale, requests the next
 * ad and loads Game.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using my;

public class ADController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake so other scripts can reach ShowAd and ShowRewardedVideo through it.
    /// </summary>
    public static ADController instance;
    bool interstitialLoaded;

    private void Awake()
    {
        // Keeps this object and its event subscriptions alive across the Lobby and Game scene
        // loads it triggers.
        DontDestroyOnLoad(this);

        instance = this;
    }

    void OnInterstisialsLoaded()
    {
        interstitialLoaded = true;
    }

    void OnInterstisialsOpen()
    {
        interstitialLoaded = false;
    }

    void OnInterstisialsClosed()
    {
        DataController.instance.adButtonClick = 0;
        // Time.timeScale is global and survives a scene load, so it is put back to 1 here before
        // Game starts.
        Time.timeScale = 1;
        // Requests the next interstitial so the loaded callback can set interstitialLoaded again
        // before the next ShowAd.
        GoogleMobileAd.LoadInterstitialAd();
        SceneManager.LoadScene("Game");

    }

    void Start()
    {
        
        GoogleMobileAd.Init();
        GoogleMobileAd.OnInterstitialLoaded += OnInterstisialsLoaded;
        GoogleMobileAd.OnInterstitialOpened += OnInterstisialsOpen;
        GoogleMobileAd.OnInterstitialClosed += OnInterstisialsClosed;
        GoogleMobileAd.LoadInterstitialAd();

        IronSource.Agent.setUserId(SystemInfo.deviceUniqueIdentifier);
        IronSource.Agent.init("YOUR_IRONSOURCE_APP_KEY", IronSourceAdUnits.REWARDED_VIDEO);
        IronSource.Agent.shouldTrackNetworkState(true);
        IronSource.Agent.validateIntegration();

        IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
        IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
        IronSourceEvents.onRewardedVideoAdStartedEvent += RewardedVideoAdStartedEvent;
        IronSourceEvents.onRewardedVideoAdEndedEvent += RewardedVideoAdEndedEvent;
        IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;




        // Lobby is loaded only after every subscription above is in place.
        SceneManager.LoadScene("Lobby");
    }

    /// <summary>
    /// Without a network, or after ad removal was bought, the scene change that
    /// OnInterstisialsClosed would make is done at once, with the same reset of adButtonClick and
    /// timeScale. With no interstitial loaded yet, OnInterstisialsClosed runs at once and asks for
    /// the next one.
    /// </summary>
    public void ShowAd()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable || DataController.instance.BuyNoAds)
        {
          
            DataController.instance.adButtonClick = 0;
            Time.timeScale = 1;
            SceneManager.LoadScene("Game");
        }
        else if (!interstitialLoaded)
        {
            // Calling the close handler directly both continues to Game and asks for a fresh
            // interstitial.
            OnInterstisialsClosed();
        }
        else
        {
            SoundController.instance.StopAllMusic();
            GoogleMobileAd.ShowInterstitialAd();
        }
    }

    public void ShowRewardedVideo()
    {
        if (DataController.instance.BuyNoAds)
        {
            GameController.instance.BackStageEffect();
        }
        else
        {
            if (IronSource.Agent.isRewardedVideoAvailable())
            {
                SoundController.instance.StopAllMusic();
                IronSource.Agent.showRewardedVideo();            
            }
            else
            {
                // When no video is available, IronSource is initialized again with the same user
                // id and key as in Start before the show call.
                IronSource.Agent.setUserId(SystemInfo.deviceUniqueIdentifier);
                IronSource.Agent.init("YOUR_IRONSOURCE_APP_KEY", IronSourceAdUnits.REWARDED_VIDEO);
                IronSource.Agent.showRewardedVideo();

            }
        }
    }

    #region 
    /************* RewardedVideo Delegates *************/
    void RewardedVideoAdOpenedEvent()
    {
    }

    void RewardedVideoAdClosedEvent()
    {
    }

    void RewardedVideoAvailabilityChangedEvent(bool available)
    {
    }

    void RewardedVideoAdStartedEvent()
    {
    }

    void RewardedVideoAdEndedEvent()
    {
    }

    void RewardedVideoAdRewardedEvent(IronSourcePlacement placement)
    {
        // The reward is GameController.BackStageEffect after the PlayWait sound; with BuyNoAds,
        // ShowRewardedVideo grants the same effect with no video.
        SoundController.instance.PlayWait();
        GameController.instance.BackStageEffect();
    }

    void RewardedVideoAdShowFailedEvent(IronSourceError error)
    {

    }

    void onRewardedVideoAvailabilityChangedEvent(bool available)
    {

    }

    void OnApplicationPause(bool isPaused)
    {
        // Passes Unity's pause and resume to the IronSource SDK.
        IronSource.Agent.onApplicationPause(isPaused);
    }

    #endregion
}
