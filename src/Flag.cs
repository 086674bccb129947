/*
 * Plays an animation on every enable after the first: the flag scales up from 0 over 1 s and the
 * stage text squashes to 0.2 height. One second later the clear text squashes the same way.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;

public class Flag : MonoBehaviour
{
    public GameObject stage;
    public GameObject clear;
    public GameObject flag;
    public GameObject particle;

    private bool first = true;

    void OnEnable()
    {	
        // The first OnEnable, at activation, only clears the flag, so nothing animates.
        if (first)
        {
            first = false;
        }
        else
        {
            StartCoroutine(makeText());
            flag.transform.DOScale(0f, 1f).From();
        }
    }

    IEnumerator makeText()
    {
        stage.transform.DOScaleY(0.2f, 1f);
        yield return new WaitForSeconds(1f);
        clear.transform.DOScaleY(0.2f, 1f);
    }
}
