/*
 * Binds a Pet asset to its on-screen button. Init spawns the pet's in-game prefab under skin and
 * hands the animator and transform to the Pet; UsePower forwards presses to Pet.Use during play
 * and refreshes the charge label.
 */
using UnityEngine;
using UnityEngine.UI;

public class PetUI : MonoBehaviour
{
    public Pet pet;

    public Transform skin;
    public Image icon;
    public Text chargesCount;

    public void Init(Pet p)
    {
        pet = p;
        icon.sprite = pet.Icon;
        Instantiate(p.IngamePrefab, skin);

        // The Pet asset is shared, so whichever PetUI initialises it last owns its anim and skin.
        pet.anim = GetComponentInChildren<Animator>();
        pet.skin = skin;
        UpdateUI();
    }

    public void UpdateUI()
    {
        // Mirrors the curCharge getter's unlimited-use condition, showing ∞ instead of the
        // reported 1.
        if (LevelManager.instance.curLevel != null && LevelManager.instance.curLevel.infSkill == this.pet.petType && LevelManager.instance.gameStatus == GameState.Playing)
        {
            chargesCount.text = "∞";
        }
        else 
        {
            chargesCount.text = pet.curCharge.ToString();
        }
    }

    public void UsePower()
    {
        if (LevelManager.instance.gameStatus == GameState.Playing)
        {
            if (!LevelManager.instance.DragBlocked)
            {
                pet.Use();
            }
            UpdateUI();
        }
    }
}
