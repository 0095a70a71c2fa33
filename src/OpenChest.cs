/*
 * Runs a timed chest opening. BeginAction enlarges the icon, notifies the chest and fills the use
 * bar over use_time seconds before calling chest.Action. AbortAction stops the fill and undoes
 * each of those steps.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class OpenChest : MonoBehaviour
{
    public ChestDetection chest;

    public Image ChestIcon;

    private UseBar bar;

    float use_time = 10f;

    public void Action() // called from PointOfInterestDetection's
    {
        chest.Action();
    }

    public void BeginAction()
    {
        if(bar == null) bar = CanvasElements.Instance.UseBar;

        ChestIcon.transform.localScale = Vector3.one * 1.6f;

        chest.StartOpenPUN();
        StartCoroutine(start());
    }

    public void AbortAction()
    {
        StopAllCoroutines();
        ChestIcon.transform.localScale = Vector3.one;

        chest.StopOpenPUN();
        // bar is fetched only in BeginAction, so this expects BeginAction to have run first.
        bar.gameObject.SetActive(false);
    }

    IEnumerator start()
    {
        bool special = false;

        bar.gameObject.SetActive(true);
        bar.filler.fillAmount = 0f;
        bar.Normal();

        float t = 0f;
        while(t < use_time)
        {
            bar.filler.fillAmount = t / use_time;

            // Past 70% of use_time, 7 s with the default, the bar switches once to its special
            // look.
            if(!special && t / use_time > 0.7f)
            {
                special = true;
                bar.Special();
            }

            t += Time.deltaTime;
            yield return null;
        }

        bar.filler.fillAmount = 1f;
        bar.gameObject.SetActive(false);

        chest.Action();
    }
}
