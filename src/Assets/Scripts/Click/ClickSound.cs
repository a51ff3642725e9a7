/*
 * Plays the assigned clip through the shared SoundManager's one-shot source whenever this UI
 * object receives a pointer click.
 */
using UnityEngine.EventSystems;
using UnityEngine;

public class ClickSound : MonoBehaviour, IPointerClickHandler
{
    public AudioClip				Sound;

    private void PlaySound()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(this.Sound);
    }

    public void OnPointerClick(PointerEventData data)
    {
        this.PlaySound();
    }
}
