/*
 * Holds the designer-set campaign tuning: how many slots New campaign offers, which quest
 * completions raise a campaign's act, which background each act shows, and the cue played on
 * entering a campaign. CampaignSummary reads the milestones to compute acts, and ActIllustration
 * turns an act into a sprite.
 */
using System.Collections.Generic;
using UnityEngine;
using Sound;

namespace Campaigns
{
    /// <summary>
    /// One act milestone: a campaign has reached this act once the quest is
    /// completed.
    /// </summary>
    [System.Serializable]
    public class CampaignActMilestone
    {
        [Tooltip("The quest whose completion opens this act. A slot shows the highest act whose quest is completed.")]
        public string QuestId;

        /// <summary>
        /// Act 1 needs no quest, because acts start at 1 and only a milestone raises them, so
        /// milestones begin at act 2.
        /// </summary>
        [Min(2)]
        public int Act = 2;
    }

    [CreateAssetMenu(fileName = "CampaignConfig", menuName = "Create/DcgAssets/Campaign Config")]
    public class CampaignConfig : ScriptableObject
    {
        public const int DefaultSlotCount = 5;

        [Tooltip("Campaign slots offered by New campaign. Lowering it hides nothing: a campaign in a slot above it stays listed, loadable and deletable, and only counts against creating a new one.")]
        [SerializeField]
        [Min(1)]
        private int _slotCount = DefaultSlotCount;

        [SerializeField]
        private List<CampaignActMilestone> _actMilestones = new List<CampaignActMilestone>
        {
            new CampaignActMilestone { Act = 2, QuestId = "quest_story_guild_portal" }
        };

        [Tooltip("The background of a filled campaign slot, by the act the campaign has reached: element 0 is act 1. An act with no image (or beyond the list) shows the nearest lower act's.")]
        [SerializeField]
        private List<Sprite> _actIllustrations = new List<Sprite>();

        [Tooltip("Played as the screen starts fading to black on every way into a campaign (Continue, New, Load, Replace).")]
        [SerializeField]
        private SoundCue _enterCampaignCue = new SoundCue();

        /// <summary>
        /// Clamped to at least 1 here as well, since the Min attribute only constrains values
        /// entered in the inspector.
        /// </summary>
        public int SlotCount { get { return Mathf.Max(1, _slotCount); } }

        public IReadOnlyList<CampaignActMilestone> ActMilestones { get { return _actMilestones; } }

        public IReadOnlyList<Sprite> ActIllustrations { get { return _actIllustrations; } }

        public SoundCue EnterCampaignCue { get { return _enterCampaignCue; } }

        /// <summary>
        /// Walks down from the act's own index to the nearest non-null sprite. With illustrations
        /// [A, null, C], act 2 starts at index 1, finds null and returns A. Act 5 starts at index 2
        /// and returns C. Act 0 or below, or an empty list, returns null.
        /// </summary>
        public Sprite ActIllustration(int act)
        {
            for (int index = Mathf.Min(act, _actIllustrations.Count) - 1; index >= 0; index--)
            {
                if (_actIllustrations[index] != null)
                {
                    return _actIllustrations[index];
                }
            }

            return null;
        }

        /// <summary>
        /// Whether the last used campaign opens at boot instead of the menu.
        /// </summary>
        public bool EditorAutoContinue
        {
            get
            {
                return false;
            }
        }
    }
}
