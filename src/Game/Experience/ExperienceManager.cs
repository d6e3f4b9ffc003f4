using Enums;
using Managers;
using UnityEngine;

namespace Game.Experience
{
    /// <summary>
    /// Holds the experience transfer table and awards the completion bonus of a won run.
    /// </summary>
    public class ExperienceManager : MonoBehaviour
    {
        [SerializeField] private ExperienceTransferTable _experienceTransferTable = new ExperienceTransferTable();
        [SerializeField] private int _completionBonusXp = 10;

        public ExperienceTransferTable ExperienceTransferTable => _experienceTransferTable;

        /// <summary>
        /// A run that ends in victory earns the bonus as run experience, before it is banked.
        /// </summary>
        public void AwardDungeonCompletionBonus()
        {
            GameContext context = GlobalManager.GameContext;
            if (context.EndOutcome != GameEndOutcome.VICTORY)
            {
                return;
            }

            context.PlayerInstance.AddResource(ResourceTypeEnum.XP, _completionBonusXp);
            Debug.Log($"EXPERIENCE MANAGER : Completion bonus of {_completionBonusXp} PX");
        }
    }
}
