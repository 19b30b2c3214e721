/*
 * Plays one of three serialized sword clips through this GameObject's AudioSource, one public
 * method per clip.
 */
using UnityEngine;

public class SwordAnimation : MonoBehaviour
{
    private AudioSource audioSource;
    [SerializeField] AudioClip swordCling;
    [SerializeField] AudioClip swordClang;
    [SerializeField] AudioClip swordBoom;

    void Start()
    {
       // The play methods rely on this lookup, so they need an AudioSource on the same GameObject.
       audioSource = GetComponent<AudioSource>(); 
    }

    public void PlaySwordAudio1()
    {
        // PlayOneShot lets clips overlap rather than cutting off one already playing.
        audioSource.PlayOneShot(swordCling);
    }

    public void PlaySwordAudio2()
    {
        audioSource.PlayOneShot(swordClang);
    }

    public void PlayBoom()
    {
        audioSource.PlayOneShot(swordBoom);
    }

}
