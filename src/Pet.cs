/*
 * Holds one pet's boost as a ScriptableObject asset. Use toggles the boost: turning it on asks
 * LevelManager to filter selectable squares and registers the matching Boost method as the
 * selection callback. When a square is picked, that method spends a charge and runs a coroutine on
 * LevelManager that animates the pet, breaks blocks and then calls FindMatches. Charges live in
 * the shared PetSaver unless the current level gives this pet type unlimited use. The anim and
 * skin fields are assigned by PetUI.Init and must be set before Use runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Pet", menuName = "SO/Pet", order = 0)]
public class Pet : ScriptableObject, IEquatable<Pet>
{
    public PetType petType;
    public GameObject RewardNewPet;
    public PresentUI RewardPet;
    public Sprite Icon;
    /// <summary>
    /// While a level whose infSkill is this pet type is Playing, reads report 1, so Use never takes
    /// the no-charge branch; otherwise the count comes from petSaver.
    /// </summary>
    public int curCharge {
        get 
        {
            if (LevelManager.instance != null && LevelManager.instance.curLevel != null  && LevelManager.instance.curLevel.infSkill == this.petType && LevelManager.instance.gameStatus == GameState.Playing)
            {
                return 1;
            }
            else 
            {
                return petSaver.cnt;
            }
        }
        // Writes are dropped when no level is loaded or the level's infSkill is this pet type, so
        // the decrement in each Boost method costs nothing on such a level.
        set 
        {
            if (LevelManager.instance != null && LevelManager.instance.curLevel != null && !(LevelManager.instance.curLevel != null && LevelManager.instance.curLevel.infSkill == this.petType))
            {
                petSaver.cnt = value;
            }
        }
    }
    public int FoodType;
    public Animator anim;
    public Transform skin;
    public int boostUseCount;
    public PetSaver petSaver;
    public int fullCharge;

    public GameObject MetaScenePrefab;
    public GameObject IngamePrefab;
    public bool autoUseAbility;
    public void Use()
    {
        // A press while Activated cancels the pending square selection instead of firing the
        // boost.
        if (anim.GetBool("Activated"))
        {
            anim.SetBool("Activated", false);
            LevelManager.instance.ClearSelection();

            switch (petType)
            {
                case PetType.Cat:
                    AudioManager.PlaySound(SoundID.CAT_BOOST_OFF);
                    break;
                case PetType.Rabbit:
                    AudioManager.PlaySound(SoundID.RABBIT_BOOST_OFF);
                    break;
                case PetType.Wolf:
                    AudioManager.PlaySound(SoundID.WOLF_BOOST_OFF);
                    break;
                default:
                    Debug.LogError("UnknonwType");
                    break;
            }
        }
        else
        {
            // With no charges left, the pet plays its refusal animation and the shop popup opens
            // instead.
            if (curCharge <= 0)
            {
                anim.SetBool("No", true);
                PopUpManager.instance.Show(GameState.Shop);
                AnaliticsEventsManager.SendEvent("ShopWindowShown", new Dictionary<string, object>() { {"sender","PetBoost"} });
                return;
            }
            bool result = true;
            // SetFilter returning false leaves result false, so the boost stays off and the
            // refusal animation plays.
            switch (petType)
            {
                case PetType.Cat:
                    // The cat can target ordinary, glass, ice, solid, thriving and chained
                    // squares; the rabbit only chains and the wolf only solid blocks.
                    if(LevelManager.instance.SetFilter(SquareType.COMMON | SquareType.GLASS | SquareType.ICE | SquareType.SOLIDBLOCK | SquareType.THRIVINGBLOCK | SquareType.CHAINS))
                    {
                        LevelManager.instance.OnItemSelected = BoostCat;
                        AudioManager.PlaySound(SoundID.CAT_BOOST_ON);
                    }
                    else
                    {
                        result = false;
                    }
                    break;
                case PetType.Rabbit:
                    if (LevelManager.instance.SetFilter(SquareType.CHAINS))
                    {
                        LevelManager.instance.OnItemSelected = BoostRabbit;
                        AudioManager.PlaySound(SoundID.RABBIT_BOOST_ON);
                    }
                    else
                    {
                        result = false;
                    }
                    break;
                case PetType.Wolf:
                    if (LevelManager.instance.SetFilter(SquareType.SOLIDBLOCK))
                    {
                        AudioManager.PlaySound(SoundID.WOLF_BOOST_ON);
                        LevelManager.instance.OnItemSelected = BoostWolf;
                    }
                    else
                    {
                        result = false;
                    }
                    break;
            }
            if (result)
            {
               
                anim.SetBool("Activated", true);
               
            }
            else
            {
                anim.SetBool("No", true);
            }
        }
    }
    /// <summary>
    /// A ScriptableObject has no StartCoroutine, so the animation runs on LevelManager; the charge
    /// is spent at once, before the animation finishes.
    /// </summary>
    public void BoostCat(Square s)
    {
        LevelManager.instance.StartCoroutine(BoostCatCor(s));
        curCharge--;
        boostUseCount++;
    }
    public IEnumerator BoostCatCor(Square s, int maxBlocks = 3)
    {
        // DragBlocked stays true until the coroutine's last line, and PetUI.UsePower will not call
        // Use while it is set.
        LevelManager.instance.DragBlocked = true;
        // The pet stops 1.2 units to the side of the target it approaches from, and is mirrored
        // through localScale when it has to move left.
        Vector3 phaseShift = new Vector3(1.2f, .1f, 0);
        Vector3 from = skin.position;
        Vector3 to = s.transform.position;
        if (from.x < to.x)
        {
            to += -phaseShift;
        }
        else
        {
            anim.transform.localScale = new Vector3(-1, 1, 1);
            to += phaseShift;
        }
        float speed = 50;
        anim.SetInteger("ActionPhase", 1);
        yield return new WaitForSeconds(0.1f);
        // Travel time is distance over speed, e.g. 6 units at 50 units per second gives 0.12 s;
        // the landing phase 2 starts once under 0.4 s remain, which on such a short hop is the
        // first frame.
        float distance = Vector3.Distance(from, to);
        float movTime = distance / speed;
        float cur = 0;
        bool anotherAnimStarted = false;

        while (cur / movTime < 1)
        {
            if (!anotherAnimStarted && movTime - cur < 0.4f)
            {
                anim.SetInteger("ActionPhase", 2);
                anotherAnimStarted = true;
            }
            skin.position = Vector3.Lerp(from, to, cur / movTime);
            cur += Time.deltaTime;
            yield return null;
        }
        yield return new WaitForSeconds(0.3f);
        if (s.item != null)
        {
            LevelManager.instance.PopupText("Boom", s.item.transform.position);
            // A plain square with an item loses the item; any other square with an item loses its
            // block and has its highlight light cleared instead.
            if (s.squareType.HasFlag(SquareType.COMMON))
            {
                s.item.DestroyItem(true, "", true, true);
            }
            else
            {
                s.DestroyBlock(true);
                s.light.color = Color.clear;
            }
        }
        else if(s != null)
        {
            s.DestroyBlock(true);
            s.light.color = Color.clear;
        }
        if (s != null)
        {
            Instantiate(ParticleManager.GetParticles(ParticleCases.CAT_PUNCH), s.transform);
        }

        cur = 0;
        // The return trip covers the same distance at a faster 60 units per second.
        speed = 60;
        distance = Vector3.Distance(from, to);
        movTime = distance / speed;
        while (cur / movTime < 1)
        {
            skin.position = Vector3.Lerp(to, from, cur / movTime);
            cur += Time.deltaTime;
            yield return null;
        }
        anim.SetInteger("ActionPhase", 3);
        // The Lerp loops stop before progress reaches 1, so the pet is snapped back to its start
        // and its mirroring undone here.
        skin.position = from;
        anim.transform.localScale = Vector3.one;
        anim.SetBool("Activated", false);
        // FindMatches runs only after the pet is home and Activated is cleared; input is released
        // 0.1 s later.
        LevelManager.instance.FindMatches();
        yield return new WaitForSeconds(0.1f);
        AudioManager.PlaySound1(SoundID.BOOST_CAT);
        LevelManager.instance.DragBlocked = false;
    }
    public void BoostRabbit(Square s)
    {
        LevelManager.instance.StartCoroutine(BoostRabbitCor(s));
        curCharge--;
        boostUseCount++;
    }
    public IEnumerator BoostRabbitCor(Square s, int maxBlocks = 3)
    {
        // count includes the chosen square, so the random chain loop stops once count reaches
        // maxBlocks.
        int count = 0;
        anim.SetInteger("ActionPhase", 2);
        yield return new WaitForSeconds(0.2f);

        if (s != null)
        {
            // The punch is rotated about z by the negated angle between the right axis and the
            // direction from target to pet; Vector3.Angle returns 0 to 180 degrees, so mirrored
            // directions across the x axis give the same tilt.
            Instantiate(ParticleManager.GetParticles(ParticleCases.RABBIT_PUNCH), s.transform.position, Quaternion.Euler(0f, 0f, -Vector3.Angle(Vector3.right, new Vector3(skin.transform.position.x - s.transform.position.x, skin.transform.position.y - s.transform.position.y, 0))));
        }

        yield return new WaitForSeconds(0.33f);
        s.DestroyBlock(true);
        s.light.color = Color.clear;
        count++;
        // Candidates are every square flagged CHAINS at this moment, gathered after the chosen
        // square's block was destroyed.
        List<Square> sqs = new List<Square>(Array.FindAll(LevelManager.instance.squaresArray, obj => obj.squareType.HasFlag(SquareType.CHAINS)));
        while (sqs.Count > 0)
        {
            // Each pass breaks a random entry and then removes it from the list so it is not drawn
            // twice; reaching the limit breaks out before the removal.
            int index = UnityEngine.Random.Range(0, sqs.Count);
            AudioManager.PlaySound1(SoundID.BOOST_RABBIT);
            Instantiate(ParticleManager.GetParticles(ParticleCases.RABBIT_PUNCH), sqs[index].transform.position, Quaternion.Euler(Vector3.forward * UnityEngine.Random.Range(0f, 360f)));
            yield return new WaitForSeconds(0.33f);
            sqs[index].DestroyBlock(true);
            sqs[index].light.color = Color.clear;
            yield return new WaitForSeconds(0.2f);
            count++;
            // maxBlocks counts the chosen square too, so the default of 3 breaks the target plus at most
            // two random chains.
            if (count >= maxBlocks)
            {
                break;
            }
            sqs.RemoveAt(index);
        }
        yield return new WaitForSeconds(.3f);
        // Clearing Activated and resetting ActionPhase to 0 returns the animator to idle before
        // matches are searched.
        anim.SetBool("Activated", false);
        anim.SetInteger("ActionPhase", 0);

        LevelManager.instance.FindMatches();
    }
    public void BoostWolf(Square s)
    {
        // Same bookkeeping as BoostCat: one charge and one boostUseCount per picked square.
        LevelManager.instance.StartCoroutine(BoostWolfCor(s));
        curCharge--;
        boostUseCount++;
    }
    public IEnumerator BoostWolfCor(Square s, int maxBlocks = 3)
    {
        int count = 0;
        anim.SetInteger("ActionPhase", 2);
        // The wolf waits 0.7 s for its attack animation before the particle appears and the chosen
        // block breaks.
        yield return new WaitForSeconds(0.7f);
        if (s != null)
        {
            Instantiate(ParticleManager.GetParticles(ParticleCases.WOLF_PUNCH), s.transform);
        }
        yield return new WaitForSeconds(0.2f);
        s.DestroyBlock(true);
        s.light.color = Color.clear;
        yield return new WaitForSeconds(0.1f);
        count++;
        // Same limit as the rabbit: the target plus up to maxBlocks - 1 random solid blocks.
        List<Square> sqs = new List<Square>(Array.FindAll(LevelManager.instance.squaresArray, obj => obj.squareType.HasFlag(SquareType.SOLIDBLOCK)));
        while (sqs.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, sqs.Count);
            if (s != null)
            {
                Instantiate(ParticleManager.GetParticles(ParticleCases.WOLF_PUNCH), sqs[index].transform);
            }
            yield return new WaitForSeconds(0.2f);
            sqs[index].DestroyBlock(true);
            sqs[index].light.color = Color.clear;
            yield return new WaitForSeconds(0.1f);
            count++;
            if (count >= maxBlocks)
            {
                break;
            }
            sqs.RemoveAt(index);
            // The sound plays only after a block is removed from the list, so the pass that
            // reaches maxBlocks exits without it.
            AudioManager.PlaySound1(SoundID.BOOST_WOLF);
        }
        yield return new WaitForSeconds(0.1f);
        anim.SetBool("Activated", false);
        anim.SetInteger("ActionPhase", 0);
        LevelManager.instance.FindMatches();
    }

    /// <summary>
    /// Pets are equal when they share a petType, whichever asset they come from; GetHashCode uses
    /// the same key, so hashed collections treat them as one.
    /// </summary>
    public bool Equals(Pet other)
    {
        return this.petType == other.petType;
    }

    public override int GetHashCode()
    {
        return petType.GetHashCode();
    }
}
