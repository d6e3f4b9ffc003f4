using UnityEngine;

namespace Game
{
    /// <summary>
    /// A number unique to each spawned object carrying it (each card in play), given at Awake.
    /// </summary>
    public class GameProgressiveId : MonoBehaviour
    {
        private static int _lastId;

        public int Id { get; private set; }

        private void Awake()
        {
            _lastId++;
            Id = _lastId;
        }
    }
}
