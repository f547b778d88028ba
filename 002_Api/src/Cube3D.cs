/*
 * References a cube's particle systems, background image, centre light and RandomSpin2 component.
 * Its Start and Update do nothing.
 */
using UnityEngine;
using EvneLin;
using UnityEngine.UI;

public class Cube3D : MonoBehaviour {
	public ParticleSystem rayParticle1;
	public ParticleSystem rayParticle2;
	public ParticleSystem circleParticle1;
	public ParticleSystem circleParticle2;

	public Image backgroundCube;
	public SpriteRenderer centerLight;
	public RandomSpin2 randomSpin;

	void Start () {
	
	}
	
	void Update () {
	
	}
}
