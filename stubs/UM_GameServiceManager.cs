// Stand-in for the Ultimate Mobile plug-in's UM_GameServiceManager and SA.Common.Pattern.Singleton: a plain
// stand-in written from the caller (GPGS). Sign-in always succeeds; scores and achievements are kept in memory.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SA.Common.Pattern
{
    /// <summary>
    /// A component made on first use on its own GameObject, kept across scenes.
    /// </summary>
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour, new()
    {
        static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject obj = new GameObject(typeof(T).Name);
                    instance = obj.AddComponent<T>();
                    DontDestroyOnLoad(obj);
                }
                return instance;
            }
        }
    }
}

/// <summary>
/// The game service: best score per leaderboard, unlocked achievement ids in order.
/// </summary>
public class UM_GameServiceManager : SA.Common.Pattern.Singleton<UM_GameServiceManager>
{
    public static event Action OnPlayerConnected;
    // Subscribed by GPGS but never raised: nothing signs the player out here.
#pragma warning disable CS0414
    public static event Action OnPlayerDisconnected;
#pragma warning restore CS0414

    readonly Dictionary<string, long> scores = new Dictionary<string, long>();
    readonly List<string> achievements = new List<string>();

    public void Connect()
    {
        OnPlayerConnected?.Invoke();
    }

    public void SubmitScore(string leaderboardId, long score)
    {
        if (!scores.TryGetValue(leaderboardId, out long best) || score > best)
        {
            scores[leaderboardId] = score;
        }
    }

    public void UnlockAchievement(string id)
    {
        if (!achievements.Contains(id))
        {
            achievements.Add(id);
        }
    }

    public void ShowLeaderBoardsUI()
    {
        if (scores.Count == 0)
        {
            Debug.Log("Leaderboards: no scores");
        }
        foreach (KeyValuePair<string, long> entry in scores)
        {
            Debug.Log("Leaderboard " + entry.Key + ": " + entry.Value);
        }
    }

    public void ShowAchievementsUI()
    {
        if (achievements.Count == 0)
        {
            Debug.Log("Achievements: none unlocked");
        }
        foreach (string id in achievements)
        {
            Debug.Log("Achievement unlocked: " + id);
        }
    }

    /// <summary>
    /// Drops the events' subscribers (called by Host.Reset).
    /// </summary>
    internal static void Reset()
    {
        OnPlayerConnected = null;
        OnPlayerDisconnected = null;
    }
}
