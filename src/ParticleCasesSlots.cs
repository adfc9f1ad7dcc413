/*
 * Serializable holder for the particle systems that ParticleManager indexes by ParticleCases
 * value.
 */
using UnityEngine;

[System.Serializable]
public class ParticleCasesSlots
{
    public ParticleSystem[] particleCases;
}
