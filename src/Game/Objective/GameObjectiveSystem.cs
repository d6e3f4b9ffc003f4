using System.Collections.Generic;
using UnityEngine;

namespace Game.Objective
{
    /// <summary>
    /// Holds the objectives of the running dungeon, copied from its setup when the run starts.
    /// </summary>
    public class GameObjectiveSystem : MonoBehaviour
    {
        private readonly List<GameObjective> _objectives = new List<GameObjective>();

        public List<GameObjective> GetObjectiveList()
        {
            return _objectives;
        }

        /// <summary>
        /// True when the dungeon has objectives and every one is achieved.
        /// </summary>
        public bool SuccessSecured()
        {
            return _objectives.Count > 0 && _objectives.TrueForAll(objective => objective.Achieved());
        }

        public void Setup(List<GameObjective> objectivePrefabs)
        {
            Clear();
            foreach (GameObjective prefab in objectivePrefabs)
            {
                GameObjective objective = Instantiate(prefab, transform);
                objective.name = prefab.name;
                _objectives.Add(objective);
            }
        }

        public void Clear()
        {
            foreach (GameObjective objective in _objectives)
            {
                Destroy(objective.gameObject);
            }
            _objectives.Clear();
        }
    }
}
