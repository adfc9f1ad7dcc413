/*
 * Forwards a purchase of a local shop item to the shop manager and, when ifPetOpened is set, locks
 * or unlocks the button from the pet's saved state.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuyLocal : MonoBehaviour
{
    public ShopLocalItems localItems;
    public bool ifPetOpened;
    public PetType petType;

    [SerializeField] 
    private GameObject blocker;

    public void Buy()
    {
        ShopManager.instance.Buy(localItems);
    }

    private void OnEnable()
    {
        if (!ifPetOpened)
        {
            return;
        }

        // The button is unlocked only if a saved entry for petType exists and is marked opened; a
        // missing entry counts as locked and shows the blocker.
        PetSaver ps = Data.saver.petSaver.Find(v => v.pt == petType);
        if (ps != null && ps.isOpn)
        {
            GetComponent<Button>().interactable = true;
            if (blocker != null)
            {
                blocker.SetActive(false);
            }
            else Debug.LogError("Blocker missimg reference");
        }
        else
        {
            GetComponent<Button>().interactable = false;
            if (blocker != null)
            {
                blocker.SetActive(true);
            }
            else Debug.LogError("Blocker missimg reference");
        }
    }
}
