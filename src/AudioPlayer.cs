/*
 * Plays inspector-assigned clips by array index, as one-shots at 0.3 volume, through this object's
 * AudioSource.
 */
using UnityEngine;

public class AudioPlayer : MonoBehaviour
{
    [SerializeField] private AudioClip[] audioSources;
    public AudioClip GetAudioWithID(int id){ return audioSources[id]; }
    public void PlayClipWithID(int id){ GetComponent<AudioSource>().PlayOneShot(GetAudioWithID(id), 0.3f); }
}
