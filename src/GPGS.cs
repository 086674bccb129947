/*
 * Holds one persistent game-services connection: Start attaches logging handlers and connects, and
 * the public methods pass scores, achievement unlocks and UI requests straight to the shared
 * UM_GameServiceManager singleton.
 */
using UnityEngine;

public class GPGS : MonoBehaviour
{
    public static GPGS instance;
    private void Awake()
    {
        instance = this;
        // Kept across scene loads so DataController can reach it through instance from any scene.
        DontDestroyOnLoad(this);
    }
    // Start is called before the first frame update
    void Start()
    {
        GameServiceInit();
    }



    void GameServiceInit()
    {
        // Handlers are attached before Connect so a connection event raised during that call is
        // not missed.
        UM_GameServiceManager.OnPlayerConnected += OnPlayerConnected;
        UM_GameServiceManager.OnPlayerDisconnected += OnPlayerDisconnected;
        SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.Connect();
    }

    void OnPlayerConnected()
    {
        Debug.Log("Player Connected");
    }

    void OnPlayerDisconnected()
    {
        Debug.Log("Player Disconnected");
    }

    public void UpdateLeaderBoard(string leaderboardID, long score)
    {
        SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.SubmitScore(leaderboardID, score);
    }

    public void UpdateAchievement(string achievementID)
    {
        SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.UnlockAchievement(achievementID);
    }

    public void ShowLeaderBoard()
    {
        SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.ShowLeaderBoardsUI();
    }

    public void ShowAchievement()
    {
        SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.ShowAchievementsUI();
    }






}
