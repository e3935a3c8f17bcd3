/*
 * Holds four named clips and plays a given clip once through its serialized audio source.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    [Header("Audio Source")]
    [SerializeField] private AudioSource SFXSource;

    [Header("Audio Clip")]
    public AudioClip checkmate;
    public AudioClip move;
    public AudioClip capture;
    public AudioClip startgame;

    public void PlaySFX(AudioClip clip)
    {
        SFXSource.PlayOneShot(clip);
    }
}
