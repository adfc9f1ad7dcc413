/*
 * UI entry for one level target: Init sets its type, progress index and icon, and Update then
 * shows how many are still to collect from LevelManager's targetDataProgresses at that index, or a
 * completed mark once the target is done. The sprite-and-text Init sets NoUpdate, which shows a
 * fixed value and makes Update return at once. Grow plays a short pulse of the icon, and OnEnable
 * resets the pulse state.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ParamTarget : MonoBehaviour
{
    public Text text;
    public Image image;
    public TextMeshProUGUI value;
    public Image completed;

    /// <summary>
    /// Index into LevelManager.instance.targetDataProgresses, read every Update unless the type is
    /// NoUpdate, so Init must give a valid one.
    /// </summary>
    private int index;
    private float lastTime;

    private bool alert;

    public ParamType paramType;

    public void Init(ParamType param, int ind = -1, Sprite s = null)
    {
        paramType = param;
        index = ind;

        // With a sprite the icon is shown, enlarged to 130 by 130 for block targets; without one
        // the type name goes to the text label instead.
        if (s != null)
        {
            image.sprite = s;
            image.enabled = true;

            if (param == ParamType.TargetBlocks)
            {
                image.rectTransform.sizeDelta = new Vector2(130, 130);
            }
        }
        else text.text = paramType.ToString();
    }

    /// <summary>
    /// Shows a static icon and value; NoUpdate keeps Update from overwriting the value.
    /// </summary>
    public void Init(Sprite spr, string val, bool isBlock = false)
    {
        paramType = ParamType.NoUpdate;
        image.sprite = spr;
        image.enabled = true;
        value.text = val;

        if (isBlock)
        {
            image.rectTransform.sizeDelta = new Vector2(130, 130);
        }
    }

    /// <summary>
    /// Disabling stops any running coroutine, so this clears growStarted and the scale to keep the
    /// icon from staying enlarged or Grow from being blocked.
    /// </summary>
    private void OnEnable()
    {
        lastTime = 0;
        alert = false;
        growStarted = false;
        image.transform.localScale = Vector3.one;
    }

    bool growStarted;

    /// <summary>
    /// growStarted blocks a second pulse while one runs; GrowCor clears it at the end.
    /// </summary>
    public void Grow()
    {
        if (!growStarted)
        {
            StartCoroutine("GrowCor");

            growStarted = true;
        }
    }

    /// <summary>
    /// Scales the icon up to 1.2 over about 0.2 seconds, holds for 0.1 seconds, then scales it back
    /// to 1 over 0.2 seconds.
    /// </summary>
    System.Collections.IEnumerator GrowCor()
    {
        float timer = 0;
        while(timer < 0.2f)
        {
            image.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 1.2f, timer / 0.2f);
            timer += Time.deltaTime;
            yield return null;
        }

        yield return new WaitForSeconds(0.1f);

        timer = 0;
        while (timer < 0.2f)
        {
            image.transform.localScale = Vector3.Lerp(Vector3.one * 1.2f, Vector3.one, timer / 0.2f);
            timer += Time.deltaTime;
            yield return null;
        }

        growStarted = false;
    }

    void Update()
    {
        if (paramType == ParamType.NoUpdate)
            return;

        // A completed target swaps the count for the completed mark and stops updating the text.
        if (LevelManager.instance.targetDataProgresses[index].isCompleted)
        {
            completed.gameObject.SetActive(true);
            value.gameObject.SetActive(false);
            return;
        }
        switch (paramType)
        {
            case ParamType.Score:
                // Remaining is collectCount minus CurCount; e.g. 10 to collect with 3 collected
                // shows 7.
                value.text = "" + (LevelManager.instance.targetDataProgresses[index].collectCount - LevelManager.instance.targetDataProgresses[index].CurCount);
                break;
            case ParamType.TargetBlocks:
                value.text = "" + (LevelManager.instance.targetDataProgresses[index].collectCount - LevelManager.instance.targetDataProgresses[index].CurCount);
                break;
            case ParamType.TargetIngr:
                value.text = "" + (LevelManager.instance.targetDataProgresses[index].collectCount - LevelManager.instance.targetDataProgresses[index].CurCount);

                break;
            case ParamType.TargetCollect:
                value.text = "" + (LevelManager.instance.targetDataProgresses[index].collectCount - LevelManager.instance.targetDataProgresses[index].CurCount);

                break;
            // Limit leaves the text as it is.
            case ParamType.Limit:
                break;
        }
		
    }
}
