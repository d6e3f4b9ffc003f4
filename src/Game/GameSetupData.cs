using System.Collections.Generic;
using Cards;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// One dungeon as the menu offers it: labels, tier, board source (with the dungeon cards),
    /// encounters, how many dungeon cards are dealt and the objectives that make it a victory.
    /// </summary>
    [CreateAssetMenu(menuName = "Game/Game Setup Data")]
    public class GameSetupData : ScriptableObject
    {
        [Tooltip("Identifies the dungeon in the account's per-dungeon properties and in the run snapshot's file name.")]
        [SerializeField] private string _dungeonTag;
        [SerializeField] private string _dungeonNameLabel;
        [SerializeField] private string _dungeonDescriptionLabel;
        [SerializeField] private Dungeon.DungeonSource _dungeonSource;
        [SerializeField] private int _tier;
        [SerializeField] private Encounters.EncounterDefinitionPack _defaultEncounterDefinition;
        [SerializeField] private int _dungeonHandSize = 3;
        [SerializeField] private List<Objective.GameObjective> _objectives = new List<Objective.GameObjective>();

        public string DungeonTag => _dungeonTag;
        public string DungeonNameLabel => _dungeonNameLabel;
        public string DungeonDescriptionLabel => _dungeonDescriptionLabel;
        public Dungeon.DungeonSource DungeonSource => _dungeonSource;
        public int Tier => _tier;
        public Encounters.EncounterDefinitionPack DefaultEncounterDefinition => _defaultEncounterDefinition;
        /// <summary>The tile and dungeon spell cards of the dungeon, dealt in a shuffled loop.</summary>
        public IReadOnlyList<CardDefinition> DungeonDeck => _dungeonSource.DungeonDeck;
        public int DungeonHandSize => _dungeonHandSize;
        public List<Objective.GameObjective> Objectives => _objectives;
    }
}
