/*
 * Drives a popup that, when enabled, plays a 0.5 s numeral scramble into the current and best
 * stage numbers. Its button handlers replay the Game scene, return to the Lobby, or show and hide
 * the credits panel.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using my;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class EndPopup : MonoBehaviour
{
    public Text currentScore;
    public Text bestScore;
    public GameObject creditPopup;
    public GameObject background;

    private void OnEnable()
    {
        // Both texts show 1-based stage numbers: the current stage and the stored best.
        currentScore.DOText((DataController.instance.CurrentStageNumber + 1).ToString(), 0.5f, true, ScrambleMode.Numerals);
        bestScore.DOText((DataController.instance.BestStageNumber + 1).ToString(), 0.5f, true, ScrambleMode.Numerals);
    }

    public void Again()
    {
        UnitController.instance.allianceUnitList.Clear();
        UnitController.instance.enemyUnitList.Clear();
        
        // Once the counter equals 2, this press shows an ad instead of loading the scene and
        // leaves the counter as it is. Below 2, the press counts up and reloads Game.
        if (DataController.instance.adButtonClick == 2)
        {
            ADController.instance.ShowAd();
        }
        else
        {
            DataController.instance.adButtonClick += 1;
            SceneManager.LoadScene("Game");
        }
    }

    public void Home()
    {
        UnitController.instance.allianceUnitList.Clear();
        UnitController.instance.enemyUnitList.Clear();
        // Resetting to stage 0 means the next Game scene starts on the stage that StageController
        // runs as the tutorial.
        DataController.instance.CurrentStageNumber = 0;
        SceneManager.LoadScene("Lobby");
    }

    public void CreditButton()
    {
        creditPopup.SetActive(true);
        background.SetActive(true);
        creditPopup.transform.DOScale(1f, 0.3f);
    }

    public void CloseButton()
    {
        background.SetActive(false);
        // The panel is deactivated in the zero-length tween's completion callback, not directly
        // here.
        creditPopup.transform.DOScale(0f, 0f).OnComplete(() => creditPopup.SetActive(false));
    }
}
