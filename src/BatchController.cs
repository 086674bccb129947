/*
 * Runs a coroutine that starts a new copy of itself each frame and, while the game state is Wait,
 * sends each touch phase to TouchStart, TouchDragging or TouchEnd. TouchStart finds what lies
 * under the touch with a zero-length 2D raycast: a "ui" icon spawns a unit paid for from
 * EnemyCoin, an "alliance" unit is picked up. gameObjectToDrag, a and offset carry one drag from
 * start to end, while GameController.currentMoving blocks another pickup. TouchEnd sells, refunds
 * or passes the unit to allocation, which tweens it onto the nearest shadow and then calls
 * Alliance.Batch.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using my;
/// <summary>
/// Handles touch input while the game is in Wait: buying units from "ui" icons, dragging "alliance"
/// units, and snapping them to the nearest shadow spot or selling them.
/// </summary>
public class BatchController : MonoBehaviour
{
    public static BatchController instance;
    /// <summary>
    /// Slots that allocation measures against to find the one nearest the dropped unit.
    /// </summary>
    public GameObject[] shadow;
    /// <summary>
    /// Index 0 is put back on a unit's current shadow when that unit is sold.
    /// </summary>
    public Sprite[] shadowSprite;
    public GameObject gameObjectToDrag;
    public Vector3 center;
    public Vector3 touchPosition;
    /// <summary>
    /// Gap between the touch point and the object at pickup, subtracted while dragging so the unit
    /// does not jump to the finger.
    /// </summary>
    public Vector3 offset;
    public Vector3 newGOCenter;
    public Vector3 GOCenter;
    [System.NonSerialized]
    public bool preventTouch = true;
    bool draggingMode;
    public GameObject sell;

    Alliance a;
    GameObject tempObject;
    public GameObject statusPopup;
    GameObject shortest;
    private void Awake()
    {
        instance = this;
    }


    void Start()
    {
        StartCoroutine(TouchUpdate());
    }
    /// <summary>
    /// Yields one frame and then starts a fresh copy of itself, so the check repeats every frame
    /// while the object is active.
    /// </summary>
    IEnumerator TouchUpdate()
    {
        if (GameController.instance.gameState == Enum.Game.Wait)
        {
            // Each handler reads Input.mousePosition rather than t.position for the point.
            foreach (Touch t in Input.touches)
            {

                switch (t.phase)
                {
                    case TouchPhase.Began:
                        TouchStart();
                        break;
                    case TouchPhase.Moved:
                        TouchDragging();
                        break;
                    case TouchPhase.Ended:
                       TouchEnd();
                        break;
                    default:
                        break;

                }
            }
        }
        yield return null;
        StartCoroutine(TouchUpdate());
    }

    #region TouchPhase

    RaycastHit2D hit;
    void TouchStart()
    {
        // currentMoving and a non-null gameObjectToDrag each block a second pickup while a unit is
        // held or moving.
        if (!GameController.instance.currentMoving && gameObjectToDrag == null && !preventTouch)
        {
            Vector2 startPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);           
            // A ray with zero direction hits only colliders that contain the point itself.
            hit = Physics2D.Raycast(startPos, Vector2.zero);

            if (hit.collider != null)
            {
                if (hit.collider.gameObject.tag == "ui")
                {

                   // With no coins the touch is ignored before any unit is made.
                   if (DataController.instance.EnemyCoin == 0)
                    {
                        return;
                    }

                    // The icon's object name must parse as an Enum.Job value; System.Enum.Parse
                    // throws otherwise.
                    tempObject = UnitController.instance.MakeAllianceUnit((Enum.Job)(System.Enum.Parse(typeof(Enum.Job), hit.collider.gameObject.name)));
                    // Buying needs the price to fit the coins and the icon not to be tinted black;
                    // a price of 30 with 25 coins fails here.
                    if (tempObject.GetComponent<Alliance>().status.price <= DataController.instance.EnemyCoin && hit.transform.GetComponent<SpriteRenderer>().color != Color.black)
                    {


                        GameController.instance.startButton.SetActive(false);
                        GameController.instance.backButton.SetActive(false);
                        GameController.instance.currentMoving = true;
                        if(StageController.instance.tutorialObject != null)
                        {
                            StageController.instance.tutorialObject.transform.DOScale(0, 0);
                        }
                        PortraitController.instance.SetFalseNew(false);

                        gameObjectToDrag = Instantiate(tempObject, StageController.instance.allianceParent.transform, false);
                        a = gameObjectToDrag.GetComponent<Alliance>();
                        statusPopup.SetActive(true);
                        statusPopup.GetComponent<StatusPopup>().Setting(a);
                        UnitController.instance.allianceUnitList.Add(gameObjectToDrag);
                        a.makeNew = true;
                        // Coins are taken when the unit is created, so each later sell or
                        // out-of-area drop adds the same price back.
                        DataController.instance.EnemyCoin -= gameObjectToDrag.GetComponent<Alliance>().status.price;

                        touchPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                        gameObjectToDrag.transform.position = touchPosition;
                        GOCenter = gameObjectToDrag.transform.position;

                        // offset is zero here because the unit was just moved to the touch point.
                        offset = touchPosition - GOCenter;

                        draggingMode = true;
                    }


                }
                else if (hit.collider.gameObject.tag == "alliance")
                {
                    GameController.instance.currentMoving = true;


                    touchPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);

                    gameObjectToDrag = hit.collider.gameObject;
                    a = gameObjectToDrag.GetComponent<Alliance>();
                    statusPopup.SetActive(true);
                    statusPopup.GetComponent<StatusPopup>().Setting(a);


                    GOCenter = gameObjectToDrag.transform.position;
                    offset = touchPosition - GOCenter;

                    draggingMode = true;
                    // Only units still flagged makeNew show the sell target while held.
                    if(a.makeNew)
                    {
                        sell.SetActive(true);
                    }
                }
            }
        }
    }

    void TouchDragging()
    {


        if (gameObjectToDrag != null && draggingMode)
        {
            GameController.instance.Dragging = true;
            touchPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // Subtracting offset keeps the grabbed point under the finger.
            newGOCenter = touchPosition - offset;
            a.dragging = true;
            // z is set equal to y, so the depth follows the screen height of the unit.
            gameObjectToDrag.transform.position = new Vector3(newGOCenter.x, newGOCenter.y, newGOCenter.y);
        }
    }

    void TouchEnd()
    {
        
        if (gameObjectToDrag != null)
        {
            
            draggingMode = false;
            GameController.instance.Dragging = false;
            GameController.instance.startButton.SetActive(true);
            if (StageController.instance.tutorialObject != null)
            {
                StageController.instance.tutorialObject.transform.DOScale(2, 0);
            }
            statusPopup.SetActive(false);
            // The back button comes back only when the stage number is not 0.
            if (DataController.instance.CurrentStageNumber != 0)
            {
                GameController.instance.backButton.SetActive(true);
            }
            // Selling a makeNew unit refunds its price and plays the coin sound; the next branch
            // removes a placed unit with no refund.
            if (a.sell && a.makeNew)
            {
                a.characterPattern.currentShadow.GetComponent<SpriteRenderer>().sprite = shadowSprite[0];
                UnitController.instance.allianceUnitList.Remove(gameObjectToDrag);
                DataController.instance.EnemyCoin += a.status.price;
                Destroy(gameObjectToDrag);
                gameObjectToDrag = null;
                GameController.instance.currentMoving = false;
                sell.SetActive(false);
                SoundController.instance.Coin();
                StageController.instance.sell = true;


            }
            else if (a.sell && !a.makeNew)
            {
                a.characterPattern.currentShadow.GetComponent<SpriteRenderer>().sprite = shadowSprite[0];
                UnitController.instance.allianceUnitList.Remove(gameObjectToDrag);
                Destroy(gameObjectToDrag);
                gameObjectToDrag = null;
                GameController.instance.currentMoving = false;
            }
            else
            {
                if(a.makeNew)
                {
                    // A new unit dropped above y = -2.5 with no target shadow is refunded and
                    // destroyed, e.g. a drop at y = 0 returns the full price, and the return skips
                    // allocation.
                    if(gameObjectToDrag.transform.position.y > -2.5 && gameObjectToDrag.GetComponent<Alliance>().targetShadow == null)
                    {
                        DataController.instance.EnemyCoin += a.status.price;
                        UnitController.instance.allianceUnitList.Remove(gameObjectToDrag);
                        Destroy(gameObjectToDrag);
                        gameObjectToDrag = null;
                        GameController.instance.currentMoving = false;
                        SoundController.instance.Coin();
                        return;
                    }
                }
                // Every other drop is snapped to a slot.
                allocation();
            }
        }
    }
    #endregion

    void allocation()
    {
        // Starting at 100 means only a slot closer than 100 world units is picked; the strict
        // comparison keeps the earlier slot on a tie.
        float dist = 100;
        shortest = null;
        foreach (GameObject obj in shadow)
        {
            float curDist = Vector2.Distance(gameObjectToDrag.transform.position, obj.transform.position);
            if (dist > curDist)
            {
                dist = curDist;
                shortest = obj;
            }
        }
        sell.SetActive(false);
        gameObjectToDrag.GetComponent<Alliance>().targetShadow = shortest;
        // The snap tween runs only when touch is allowed, and setting preventTouch blocks new
        // pickups while it plays.
        if (!preventTouch)
        {
            preventTouch = true;
            // The target sits 0.2 above the slot's centre.
            Vector3 pos = new Vector3(shortest.transform.position.x, shortest.transform.position.y+0.2f);
            // Alliance.Batch runs once the 0.3 second move ends; gameObjectToDrag stays set here,
            // so TouchStart stays blocked until it is cleared elsewhere.
            gameObjectToDrag.transform.DOMove(pos, 0.3f).OnComplete(gameObjectToDrag.GetComponent<Alliance>().Batch);
        }
       
    }
}
