using UnityEngine;

/// <summary>
/// Puts this object's particle renderer on sorting layer ID 0 at the given order so it draws in a
/// chosen place among sprites.
/// </summary>
public class ParticleSorting : MonoBehaviour
{
    public int sortingOrder = 3;

    // Start is called before the first frame update
    void Start()
    {
        GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerID = 0;
        GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = sortingOrder; 
    }
}
