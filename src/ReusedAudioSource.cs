/*
 * Plays a single clip on this object's AudioSource, then stops it and hands the object to
 * ObjectPool.Destroy once the clip's length has passed.
 */
using UnityEngine;

public class ReusedAudioSource : MonoBehaviour
{
	AudioSource _audioSource;

	void Awake()
	{
		_audioSource = GetComponent<AudioSource>();
	}

	public void PlayClip(AudioClip clip_)
	{
		_audioSource.clip = clip_;
		_audioSource.Play();

		// Destroy audio source with clip
		Invoke("DestroyAudioSource", clip_.length);
	}

	public void DestroyAudioSource()
	{
		_audioSource.Stop();

		// Destroy object
		ObjectPool.Destroy(gameObject);
	}
}
