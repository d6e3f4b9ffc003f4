/*
 * Four dispatcher events are subscribed in Start and the same four handlers removed in OnDestroy,
 * each handler passing its serialized cue to SoundPlayer.Play with this component as owner for the
 * drop log. A cue left without a clip plays nothing, since SoundPlayer.Play returns before
 * reaching the pool. The hover handler is not subscribed here.
 */
using Events;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Sound
{
    /// <summary>
    /// Plays the scene-level UI sounds (dungeon placement/movement/rotation, hand reset, button hover) on
    /// their GameEventDispatcher events, through SoundPlayer.
    /// </summary>
    public class SoundBoard : MonoBehaviour
    {
        [SerializeField] private SoundCue _dungeonTileRotationCue;
        [SerializeField] private SoundCue _dungeonTilePlacedCue;
        [SerializeField] private SoundCue _dungeonTileMovedCue;
        [SerializeField] private SoundCue _playerCardHandResetCue;
        [SerializeField] private SoundCue _uiButtonOverCue;

        private void Start()
        {
            // The dispatcher events are reached through the type, so they are static and keep a
            // reference to this component until the handlers are removed again in OnDestroy;
            // disabling the component alone does not silence these sounds.
            GameEventDispatcher.OnDungeonTileRotation += PlayDungeonTileRotationSound;
            GameEventDispatcher.OnDungeonTileMoved += PlayDungeonTileMovedSound;
            GameEventDispatcher.OnDungeonTilePlaced += PlayDungeonTilePlacedSound;
            GameEventDispatcher.OnPlayerHandReset += PlayPlayerCardHandResetSound;
        }

        private void OnDestroy()
        {
            GameEventDispatcher.OnDungeonTileRotation -= PlayDungeonTileRotationSound;
            GameEventDispatcher.OnDungeonTileMoved -= PlayDungeonTileMovedSound;
            GameEventDispatcher.OnDungeonTilePlaced -= PlayDungeonTilePlacedSound;
            GameEventDispatcher.OnPlayerHandReset -= PlayPlayerCardHandResetSound;
        }

        public void PlayDungeonTileRotationSound(DungeonTileRotationEvent eventData)
        {
            SoundPlayer.Play(_dungeonTileRotationCue, this);
        }

        public void PlayDungeonTileMovedSound(DungeonTileMovedEvent eventData)
        {
            SoundPlayer.Play(_dungeonTileMovedCue, this);
        }

        public void PlayDungeonTilePlacedSound(DungeonTilePlacedEvent eventData)
        {
            // A placement whose event has OnBuild set plays nothing; only the other placements
            // reach the placed cue.
            if (eventData.OnBuild) return;
            SoundPlayer.Play(_dungeonTilePlacedCue, this);
        }

        public void PlayPlayerCardHandResetSound(PlayerCardHandReset eventData)
        {
            SoundPlayer.Play(_playerCardHandResetCue, this);
        }

        // Hooked straight onto EventTrigger components (hence BaseEventData).
        public void PlayUIButtonOverSound(BaseEventData eventData)
        {
            SoundPlayer.Play(_uiButtonOverCue, this);
        }
    }
}
