using my;
using UnityEngine;

/// <summary>
/// Colours the unit icons (locked, unaffordable, buyable) and shows the NEW marker over the icon of
/// the job that unlocks at the current stage. Icons and sprites are in Enum.Job order.
/// </summary>
public class PortraitController : MonoBehaviour
{
    public static PortraitController instance;

    /// <summary>
    /// The job with index i unlocks at stage index UnlockStep × i.
    /// </summary>
    const int UnlockStep = 3;

    public GameObject[] portraits;
    public Object[] portraitSprite;
    public GameObject newObject;

    private void Awake()
    {
        instance = this;
        // The flags are set here, because the coin setter already recolours the icons from
        // StageController.Start on.
        SetActivePortraits();
    }

    void Start()
    {
        UpdatePortrait();
    }

    /// <summary>
    /// Black while locked, grey while the price is above the coins, otherwise white.
    /// </summary>
    public void UpdatePortrait()
    {
        for (int i = 0; i < portraits.Length; i++)
        {
            SpriteRenderer spriteRenderer = portraits[i].GetComponent<SpriteRenderer>();
            if (!portraits[i].GetComponent<Portrait>().isActive)
            {
                spriteRenderer.color = Color.black;
            }
            else if (UnitController.instance.units[i].price > DataController.instance.EnemyCoin)
            {
                spriteRenderer.color = Color.grey;
            }
            else
            {
                spriteRenderer.color = Color.white;
            }
        }
    }

    /// <summary>
    /// Unlocks the job of the current stage, if any, and shows the NEW marker over its icon until
    /// the marker has been seen, but only while that icon's page is shown.
    /// </summary>
    public void SetTrueNew()
    {
        SetActivePortraits();
        UpdatePortrait();

        int stage = DataController.instance.CurrentStageNumber;
        int job = stage / UnlockStep;
        bool show = stage % UnlockStep == 0 && job < portraits.Length
            && !DataController.instance.newCheck && portraits[job].activeInHierarchy;
        if (show)
        {
            newObject.transform.position = portraits[job].transform.position;
        }
        newObject.SetActive(show);
    }

    /// <summary>
    /// Hides the NEW marker. Unless only the page changes, the marker counts as seen.
    /// </summary>
    public void SetFalseNew(bool page)
    {
        newObject.SetActive(false);
        if (!page)
        {
            DataController.instance.newCheck = true;
        }
    }

    /// <summary>
    /// After going back a stage the jobs that unlock above it are locked again.
    /// </summary>
    public void UpdatePrevBlack()
    {
        SetActivePortraits();
    }

    void SetActivePortraits()
    {
        for (int i = 0; i < portraits.Length; i++)
        {
            portraits[i].GetComponent<Portrait>().isActive = UnlockStep * i <= DataController.instance.CurrentStageNumber;
        }
    }
}
