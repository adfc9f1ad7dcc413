/*
 * Shows a present count prefixed with "x", so 3 becomes "x3".
 */
using TMPro;
using UnityEngine;

public class PresentUI : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI presentCount;

    public void Init(int count)
    {
        presentCount.text = "x" + count;
    }
}
