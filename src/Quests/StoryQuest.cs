using UnityEngine;

namespace Quests
{
    /// <summary>A quest of the story: the step that moves the campaign on (its act milestones).</summary>
    public class StoryQuest : MonoBehaviour
    {
        [SerializeField] private Quest _quest;

        public Quest Quest => _quest;

        /// <summary>Completes the story quest without the turn-in.</summary>
        public void CompleteWithoutTurnIn()
        {
            _quest.SetAsCompleted(false);
        }
    }
}
