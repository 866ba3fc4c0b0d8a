/*
 * Plays the serialized clip on this object's Animator at start, as a playable whose speed is taken
 * from animspeed.
 */
using UnityEngine;
using UnityEngine.Experimental.Director;
[RequireComponent(typeof(Animator))]
public class AnimBg : MonoBehaviour
{
	[SerializeField]
	private AnimationClip clip;
	[SerializeField]
	private float animspeed;
	// Use this for initialization
	void Start()
	{
		AnimationClipPlayable playable = AnimationClipPlayable.Create(clip);
		playable.speed = animspeed;
		GetComponent<Animator>().Play(playable);
	}
}
