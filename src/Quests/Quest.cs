using Managers;
using UnityEngine;

namespace Quests
{
    /// <summary>
    /// A quest of the scene. Its completion is kept in the campaign's account data; an account-wide quest's
    /// completion counts for every campaign (kept in the player profile).
    /// </summary>
    public class Quest : MonoBehaviour
    {
        [SerializeField] private string _id;

        [Tooltip("Completed once for the whole profile rather than per campaign.")]
        [SerializeField] private bool _accountWide;

        public string Id => _id;

        public bool AccountWide => _accountWide;

        /// <summary>Records the quest as completed in the loaded campaign, with or without its turn-in.</summary>
        public void SetAsCompleted(bool turnIn)
        {
            GlobalManager.GameContext.AccountData.SetQuestCompleted(_id);
            Debug.Log($"QUEST : {_id} completed{(turnIn ? " and turned in" : string.Empty)}.");
        }
    }
}
