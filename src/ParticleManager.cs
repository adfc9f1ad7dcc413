/*
 * Scene singleton, set in Awake, that maps each ParticleCases value to a particle system.
 */
using UnityEngine;

public class ParticleManager : MonoBehaviour
{
    public static ParticleManager instance;

    public ParticleCasesSlots particleCasesSlots;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// The enum's integer value is the array index, so array order must follow the enum.
    /// </summary>
    public static ParticleSystem GetParticles(ParticleCases particleCase)
    {
        return instance.particleCasesSlots.particleCases[(int)particleCase];
    }
}
