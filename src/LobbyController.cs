using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The Lobby's buttons: start the game, or show the leaderboard or the achievements.
/// </summary>
public class LobbyController : MonoBehaviour
{
    public void GameStart()
    {
        SceneManager.LoadScene("Game");
    }

    public void LeaderBoard()
    {
        GPGS.instance.ShowLeaderBoard();
    }

    public void Achievement()
    {
        GPGS.instance.ShowAchievement();
    }
}
