/*
 * Flies an object from StartPos to EndPos, shrinks it into a collection target, counts it and
 * destroys it. StartAnim raises the fly counters on LevelManager and targetData and Animate lowers
 * them once the flight is done, so the counters show flights still in progress. StartPos, EndPos,
 * Target and animTime must be set before StartAnim.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimPic : MonoBehaviour
{
    public Transform Target;
    public Vector3 StartPos;
    public Vector3 EndPos;
    public Vector3 StartScale;
    public Vector3 targetScale = new Vector3(0.625f, 0.625f, 1);
    public float animTime;
    public TargetDataProgress targetData;
    public void StartAnim()
    {
        StartScale = transform.localScale;
        StartCoroutine(Animate());
        LevelManager.instance.flyCount++;
        if (targetData != null)
        {
            targetData.flyCount++;
        }
    }

    IEnumerator Animate()
    {
        yield return new WaitForEndOfFrame();
        
        // Drawn in front at order 90, with the first child just behind at 89.
        gameObject.GetComponent<SpriteRenderer>().sortingOrder = 90;
        if (transform.childCount > 0)
        {
            SpriteRenderer rend = transform.GetChild(0).GetComponent<SpriteRenderer>();
            if (rend != null)
            {
                rend.sortingOrder = 89;
            }
        }

        float timer = 0;

        while (timer <= animTime)
        {
            // Example: with animTime 0.5 and timer 0.25, both curves are sampled at 0.5, and a
            // scaleCurve value of 0.2 gives 1.2 times StartScale.
            Target.position = Vector3.LerpUnclamped(StartPos, EndPos, LevelManager.instance.positionCurve.Evaluate(timer / animTime));
            Target.localScale = StartScale * (1 + LevelManager.instance.scaleCurve.Evaluate(timer / animTime));

            timer += Time.deltaTime;
            yield return null;
        }

        Target.position = EndPos;

        timer = 0;
        Vector3 startScale = Target.localScale;
        // The counter sound plays only while more than one item is still needed, checked before
        // this one is counted.
        if (targetData != null && targetData.collectCount - targetData.CurCount > 1)
        {
            AudioManager.PlaySound1(SoundID.TASK_COUNTER);
        }
        float targetScaleDuration = .25f;
        while (timer < targetScaleDuration)
        {
            Target.localScale = Vector3.LerpUnclamped(startScale, targetScale, LevelManager.instance.targetScaleCurve.Evaluate(timer / targetScaleDuration));

            timer += Time.deltaTime;
            yield return null;
        }

        if (targetData != null)
        {
            targetData.CurCount++;
            targetData.param.Grow();
            targetData.flyCount--;
        }
        LevelManager.instance.flyCount--;
        Destroy(Target.gameObject);
    }
}
