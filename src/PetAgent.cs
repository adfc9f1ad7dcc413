/*
 * NavMesh pets that idle, walk to random spots inside a band, or walk up to another pet, all
 * tracked in the static allPets list. Each pet waits ActionRate seconds between choices, and
 * TimeOffset pushes back its first choice. When a pet reaches the one it chased, both stop and go
 * back to idling, so the chased pet's state is also written from outside it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class PetAgent : MonoBehaviour
{
    /// <summary>
    /// Shared by every pet: joined on enable and start, left on disable.
    /// </summary>
    public static List<PetAgent> allPets = new List<PetAgent>();
    public float MinY;
    public float MinXRange;
    public float MaxY;
    public float MaxXRange;
    public float TimeOffset;
    NavMeshAgent agent;

    public float ActionRate;
    public float lastAction;

    public PetAgentState agentState;
    public PetAgent otherPet;

    // Start is called before the first frame update
    void Start()
    {
        agentState = PetAgentState.Idling;
        // TimeOffset delays the first action beyond the usual ActionRate wait.
        lastAction = Time.time + TimeOffset;
        agent = GetComponent<NavMeshAgent>();

        // Start runs after OnEnable, so the Contains check keeps the first activation from adding
        // this pet twice.
        if (gameObject.activeInHierarchy && !allPets.Contains(this))
        {
            allPets.Add(this);
        }
    }

    private void OnEnable()
    {
        agentState = PetAgentState.Idling;
        lastAction = Time.time + TimeOffset;

        // Later re-enables add the pet again; OnDisable removes one entry.
        if (gameObject.activeInHierarchy)
        {
            allPets.Add(this);
        }
    }

    private void OnDisable()
    {
        allPets.Remove(this);
    }

    // Update is called once per frame
    void Update()
    {
        if (agent.isOnOffMeshLink)
        {
            Debug.Log("On Link");
        }
        switch (agentState)
        {
            case PetAgentState.Idling:
                // Acts only once ActionRate seconds have passed since lastAction.
                if (Time.time > lastAction + ActionRate)
                {
                    // 20% chance to approach a random pet; drawing itself or a destroyed pet
                    // changes nothing, and with lastAction unchanged it draws again next frame.
                    if(Random.value <= 0.2f)
                    {
                        otherPet = allPets[Random.Range(0, allPets.Count)];

                        if (otherPet != this)
                        {
                            if (otherPet != null)
                            {
                                agent.SetDestination(otherPet.transform.position);

                                agentState = PetAgentState.ReachingOther;
                                lastAction = Time.time;
                            }
                        }
                    }
                    else
                    {
                        // One random value sets both depth and width, so the allowed x range
                        // widens with y; e.g. MinY 0, MaxY 10, MinXRange 2, MaxXRange 6 and r 0.5
                        // give y 5 and x within -4 to 4.
                        float r = Random.value;

                        float y = (MaxY - MinY) * r + MinY;
                        float range = Mathf.Lerp(MinXRange, MaxXRange, r);
                        float x = Random.Range(-range, range);

                        // The target is a world position at height 0.
                        Vector3 randPos = new Vector3(x, 0, y);

                        // lastAction is not reset here; it is set when the move ends.
                        agent.SetDestination(randPos);

                        agentState = PetAgentState.Moving;
                    }

                }
                break;
            case PetAgentState.Moving:
                // Within 1 unit counts as arrived, and the idle wait then starts from now.
                if (agent.remainingDistance < 1)
                {
                    agentState = PetAgentState.Idling;

                    lastAction = Time.time;
                }
                break;

            case PetAgentState.ReachingOther:
                // Within 1.8 units both pets stop: the other is halted and set back to idling if
                // its agent is active, then this pet does the same.
                if (agent.remainingDistance < 1.8f)
                {
                    if (otherPet != null && otherPet.agent.isActiveAndEnabled)
                    {
                        // Setting the destination to its own position halts the agent.
                        otherPet.agent.SetDestination(otherPet.transform.position);

                        otherPet.agentState = PetAgentState.Idling;
                        otherPet.lastAction = Time.time;
                    }


                    agent.SetDestination(transform.position);

                    agentState = PetAgentState.Idling;

                    lastAction = Time.time;
                }
                else
                {
                    // Otherwise the destination is refreshed every frame to follow the moving pet.
                    if (otherPet != null)
                    {
                        agent.SetDestination(otherPet.transform.position);
                    }
                }

                    break;
        }
    }
}
