/*
 * Plays an AudioSource on enable, on disable or both, as the two flags say; with none assigned it
 * falls back to one on the same object and stays silent if there is none.
 */
using UnityEngine;

public class PlaySoundOnEnable : MonoBehaviour
{
	public AudioSource audioSource;
	public bool playOnEnable = true;
	public bool playOnDisable;

	void OnEnable()
	{
		if (playOnEnable)
		{
			PlaySound();
		}
	}

	void OnDisable()
	{
		if (playOnDisable)
		{
			PlaySound();
		}
	}

	void PlaySound()
	{
		if (audioSource == null)
		{
			audioSource = GetComponent<AudioSource>();
			if (audioSource == null)
			{
				return;
			}
		}

		audioSource.Play();
	}
}
