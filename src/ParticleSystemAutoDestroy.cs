/*
 * Destroys its object once the particle system's duration plus delay has passed since Start.
 */
using UnityEngine;

public class ParticleSystemAutoDestroy : MonoBehaviour {
    public float delay;

	// Use this for initialization
	void Start () {
        ParticleSystem aSystem = GetComponent<ParticleSystem>();
        Destroy(gameObject, aSystem.duration + delay);
	}
}
