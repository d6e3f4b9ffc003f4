/*
 * Plays sound cues from UI events on a button: pointer clicks and submit events both go through
 * one click path, pointer entry goes through a hover path, and pointer exit plays nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI
{
    public class ButtonAudioSourcePlayer : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler, ISubmitHandler
    {
        [SerializeField] private Button _button;
        [SerializeField] Sound.SoundCue _onClickCue;
        [SerializeField] Sound.SoundCue _onEnterCue;
        public void OnPointerClick(PointerEventData eventData)
        {
            PlayOnClickSound();
        }

        public void OnSubmit(BaseEventData eventData)
        {
            PlayOnClickSound();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            PlayOnHoverSound();
        }
        public void OnPointerExit(PointerEventData eventData)
        {
            return; // No sound on mouse exit
        }
        /// <summary>
        /// Neither cue plays when no Button is assigned or it is not interactable, so a greyed-out
        /// button stays silent both on hover and on press.
        /// </summary>
        private void PlayOnClickSound()
        {
            if (_button == null || !_button.interactable)
            {
                return;
            }
            Sound.SoundPlayer.Play(_onClickCue, this); 
        }

        private void PlayOnHoverSound()
        {
            if (_button == null || !_button.interactable)
            {
                return;
            }
            Sound.SoundPlayer.Play(_onEnterCue, this);
        }
    }
}
