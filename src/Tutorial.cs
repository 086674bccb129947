/*
 * Switches the tutorial prompt to the touch sprite and "TOUCH!!" text, shifts the image left, and
 * clears StageController's tutorial flag.
 */
using UnityEngine;
using my;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class Tutorial : MonoBehaviour
{
    public GameObject image;
    public GameObject text;

    void UpdateImageAndText()
    {
        image.GetComponent<SpriteRenderer>().sprite = GameController.instance.touchSprite;
        image.transform.localPosition = new Vector2(-0.55f, 0f);
        text.GetComponent<TextMesh>().text = "TOUCH!!";

        StageController.instance.tutorial = false;
    }
}
