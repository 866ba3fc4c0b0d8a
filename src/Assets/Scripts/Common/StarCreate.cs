/*
 * Lays out a fixed set of stars as particles and makes random groups of them pulse. Awake sizes
 * the system to one particle per entry in vert. Start moves those particles onto the vert
 * positions and launches the blink coroutine, which restarts itself after each cycle, so stars
 * keep pulsing while the object is active. Start and the coroutine share particleStars and write
 * the whole buffer back with SetParticles.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

[RequireComponent(typeof(ParticleSystem))]
public class StarCreate : MonoBehaviour
{
	private int maxParticles;
	private ParticleSystem stars;
	
	// star positions
    private Vector3[] vert = new Vector3[]
    {
		new Vector3(-12.05f,12.191f,0),
		new Vector3(-8.65f,16.56f,0),
		new Vector3(-6.61f,16.08f,0),
		new Vector3(-11.57f,14.67f,0),
		new Vector3(-7.07f,16.56f,0),
		new Vector3(-0.12f,15.3f,0),
		new Vector3(1.18f,15.85f,0),
		new Vector3(5.4f,14.9f,0),
		new Vector3(5.65f,15.13f,0),
		new Vector3(5.38f,14.92f,0),
		new Vector3(4.35f,14.44f,0),
		new Vector3(4.29f,14.06f,0),
		new Vector3(-8.57f,15.64f,0),
		new Vector3(20.17f,15.27f,0),
		new Vector3(21.48f,15.89f,0),
		new Vector3(19.64f,16.75f,0),
		new Vector3(18.6f,16.4f,0),
		new Vector3(17.63f,16.66f,0),
		new Vector3(26.91f,16.49f,0),
		new Vector3(-3.58f,15.86f,0),
		new Vector3(-4.9f,16.14f,0),
		new Vector3(-2.67f,16.64f,0),
		new Vector3(6.61f,16.4f,0),
		new Vector3(21.479f,15.851f,0),
		new Vector3(22.77f,15.761f,0)
    };
    private ParticleSystem.Particle[] particleStars;

    private void Awake()
    {
        stars = GetComponent<ParticleSystem>();
        // maximum stars number
        maxParticles = vert.Length;
        stars.maxParticles = maxParticles;
        // One burst at time zero, with min and max both equal to the star count, emits exactly one
        // particle per position.
        ParticleSystem.Burst[] burst = new ParticleSystem.Burst[1];
        burst[0].minCount = (short)maxParticles; //初始个数
        burst[0].maxCount = (short)maxParticles; //初始个数
        burst[0].time = 0;
        stars.emission.SetBursts(burst, 1);
    }

    private void Start()
    {
        particleStars = new ParticleSystem.Particle[maxParticles];
		// set stars positions
		stars.GetParticles(particleStars);
		for (int i = 0; i < vert.Length; i++)
		{
			particleStars[i].position = vert[i];
		}
		stars.SetParticles(particleStars, maxParticles);
		// start blinking coroutine
		List<int> blinkingStarsNum = new List<int>();
		StartCoroutine(StartBlink(2f, 3f, 5, 8, blinkingStarsNum));
    }
	
	//blinkingStarsNum: indices of currently blinking stars
	private IEnumerator StartBlink(float minWaitTime, float maxWaitTime, 
		int minStar, int maxStar, List<int> blinkingStarsNum)
	{
		// Each cycle reads the particles back, so it works from their current sizes.
		particleStars = new ParticleSystem.Particle[maxParticles];
        stars.GetParticles(particleStars);
		
		blinkingStarsNum.Clear();
		
		//start blinking after a moment
		yield return new WaitForSeconds(Random.Range(minWaitTime, maxWaitTime));
		
		//pick a random number of random stars
		int starCount = Random.Range(minStar, maxStar);
		// Random.Range with ints excludes the upper bound, so 5, 6 or 7 indices are drawn. Repeats
		// are possible, and a star drawn twice changes by 0.03 per step instead of 0.015.
		for (int i = 0; i < starCount; i++)
		{
			blinkingStarsNum.Add(Random.Range(0, vert.Length));
		}
		
		//grow
		for (int j = 0; j < 30; j++)
		{
			for (int i = 0; i < blinkingStarsNum.Count; i++)
			{
				// Thirty steps of 0.015 add 0.45 to the size over about 0.3 seconds. The shrink
				// loop removes the same amount, so each star ends at its starting size.
				particleStars[blinkingStarsNum[i]].size += 0.015f; //size of star
			}
			
			stars.SetParticles(particleStars, maxParticles);
			yield return new WaitForSeconds(0.01f);
		}
		
		//shrink back
		for (int j = 0; j < 30; j++)
		{
			for (int i = 0; i < blinkingStarsNum.Count; i++)
			{
				particleStars[blinkingStarsNum[i]].size -= 0.015f; //size of star
			}
			
			stars.SetParticles(particleStars, maxParticles);
			yield return new WaitForSeconds(0.01f);
		}
		
		// The next cycle reuses the same list, which it clears before picking new stars.
		StartCoroutine(StartBlink(2f, 3f, 5, 8, blinkingStarsNum));
	}
}
