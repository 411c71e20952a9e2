/*
 * Plays gameplay clips through sources created with ObjectPool.Create from a prefab. Each source
 * is routed to the gameplay mixer group, parented under the scene object named AudioSources, and
 * placed at the given point.
 */
using UnityEngine;
using UnityEngine.Audio;

public class SoundManager : MonoBehaviour
{
    [SerializeField]
    private ReusedAudioSource _reusedAudioSourcePrefab;
    [SerializeField]
    private AudioMixerGroup _gameplayMixerGroup;

    //PUBLIC METHODS

    public void PlayGameplayAudio(AudioClip clip_)
    {
        // Without a position, the clip plays at the world origin.
        PlayGameplayAudio(clip_, Vector3.zero);
    }

    public void PlayGameplayAudio(AudioClip clip_, Vector3 at_point_)
    {
        ReusedAudioSource reusedSource_ = ObjectPool.Create(_reusedAudioSourcePrefab.gameObject).GetComponent<ReusedAudioSource>();
        reusedSource_.GetComponent<AudioSource>().outputAudioMixerGroup = _gameplayMixerGroup;
        // GameObject.Find runs on every call, so an object named AudioSources must exist in the
        // scene for this line to work.
        reusedSource_.transform.SetParent(GameObject.Find("AudioSources").transform);
        reusedSource_.transform.position = at_point_;

        reusedSource_.PlayClip(clip_);
    }
}
