using System.Collections.Generic;
using Player;
using UnityEngine;

namespace Tutorial
{
    /// <summary>
    /// The scene's tutorial steps and which of them the player has completed (kept in the
    /// profile, account-wide).
    /// </summary>
    public class TutorialManager : MonoBehaviour
    {
        [SerializeField] private List<string> _stepIds = new List<string>();

        public static TutorialManager Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        /// <summary>
        /// Records every step not yet completed as completed.
        /// </summary>
        /// <returns>How many steps were newly completed.</returns>
        public int CompleteAllSteps()
        {
            PlayerProfile profile = PlayerProfile.Instance;
            int count = 0;
            foreach (string stepId in _stepIds)
            {
                if (!profile.CompletedTutorialStepIds.Contains(stepId))
                {
                    profile.CompletedTutorialStepIds.Add(stepId);
                    count++;
                }
            }
            if (count > 0)
            {
                profile.MarkDirty();
                Debug.Log($"TUTORIAL : {count} step(s) completed.");
            }
            return count;
        }
    }
}
