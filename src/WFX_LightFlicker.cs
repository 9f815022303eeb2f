/*
 * Toggles the attached Light on and off every time seconds of frame time, from a coroutine started
 * in Start that loops forever.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof(Light))]
public class WFX_LightFlicker : MonoBehaviour
{
	
	//Duration of the flickerring
	public float time = 0.05f;

	//Timer
	private float timer;

	void Start ()
	{
		timer = time;
		StartCoroutine("Flicker");
	}

	IEnumerator Flicker ()
	{
		while (true) {
			GetComponent<Light>().enabled = !GetComponent<Light>().enabled;
			// The do-while waits at least one frame, so a time of zero or less still toggles once
			// per frame.
			do {
				timer -= Time.deltaTime;
				yield return null;
			} while ( timer > 0 );
			timer = time;
		}	
	}
}
