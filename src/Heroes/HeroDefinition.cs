/*
 * Holds one hero's authored data as an asset and exposes it read-only; HeroManager loads these
 * assets and indexes them by HeroId.
 */
using System.Collections.Generic;
using Enums;
using UnityEngine;

namespace Heroes
{
    /// <summary>
    /// Authored data of one hero: names, pictures, base stats, hand size, traits and the deck
    /// a new campaign starts it with.
    /// </summary>
    [CreateAssetMenu(menuName = "DcgAssets/Hero")]
    public class HeroDefinition : ScriptableObject
    {
        /// <summary>
        /// The lookup key; when two assets share an id, HeroManager keeps only one of them.
        /// </summary>
        [SerializeField] private HeroId _heroId;
        [Tooltip("Hidden heroes are listed nowhere.")]
        [SerializeField] private bool _hidden;
        [Tooltip("Locked heroes are listed but cannot be picked.")]
        [SerializeField] private bool _locked;
        [SerializeField] private Sprite _portrait;
        [SerializeField] private Sprite _avatar;
        [SerializeField] private string _nameLabel;
        [SerializeField] private string _descriptionLabel;
        /// <summary>
        /// The field initializers give a fresh asset non-null stats and traits before anything is
        /// authored.
        /// </summary>
        [SerializeField] private HeroStatsDefinition _heroStatsDefinition = new HeroStatsDefinition();
        /// <summary>
        /// The hero's hand size, 5 unless the asset sets another value.
        /// </summary>
        [SerializeField] private int _heroCardHandSize = 5;
        [SerializeField] private TraitSet _traitSet = new TraitSet();
        [Tooltip("One entry per copy; used until the player saves a deck of their own.")]
        [SerializeField] private List<CardId> _startingDeck = new List<CardId>();

        public HeroId HeroId => _heroId;
        public bool Hidden => _hidden;
        public bool Locked => _locked;
        public Sprite Portrait => _portrait;
        public Sprite Avatar => _avatar;
        public string NameLabel => _nameLabel;
        public string DescriptionLabel => _descriptionLabel;
        public HeroStatsDefinition HeroStatsDefinition => _heroStatsDefinition;
        public int HeroCardHandSize => _heroCardHandSize;
        public TraitSet TraitSet => _traitSet;
        /// <summary>
        /// A read-only view over the serialized list, so callers cannot add or remove cards through
        /// it, but edits to the asset's list show through.
        /// </summary>
        public IReadOnlyList<CardId> StartingDeck => _startingDeck;
    }
}
