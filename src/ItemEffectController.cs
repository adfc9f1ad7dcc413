/*
 * Pulses an object's size while isScaling is on: Update eases localScale toward endScale or
 * startScale, and every scaleRate seconds flips direction and resets its timer. Turning scaling
 * off leaves the scale where it stopped.
 */
using UnityEngine;
using UnityEngine.UI;

[SerializeField]

class ItemEffectController : MonoBehaviour
{
    [SerializeField]
    private bool isScaling;
    [SerializeField] private Vector3 startScale;
    [SerializeField] private Vector3 endScale;
    [SerializeField]
    private float scaleSpeed;
    [SerializeField]
    private float scaleRate;
    private float scaleTimer;

    public void SetIsScaling(bool value) { isScaling = value; }

    private void Update()
    {
        if (isScaling == true)
        {
            scaleTimer += Time.deltaTime;
            if (scalingUp == true)
            {
                // Lerp by scaleSpeed * deltaTime closes a fraction of the remaining gap, so the
                // target is approached but not reached; at speed 5 and 0.02 s frames that is 10%
                // per frame.
                transform.localScale = Vector3.Lerp(transform.localScale, endScale, scaleSpeed * Time.deltaTime);
            }
            else if (scalingUp == false)
            {
                transform.localScale = Vector3.Lerp(transform.localScale, startScale, scaleSpeed * Time.deltaTime);
            }


            if (scaleTimer >= scaleRate)
            {

                if (scalingUp == true)
                {
                    scalingUp = false;
                }
                else if (scalingUp == false)
                {
                    scalingUp = true;
                }
                scaleTimer = 0;
            }
        }
    }
    bool scalingUp = true;
}
