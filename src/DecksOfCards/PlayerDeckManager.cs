using System.Collections.Generic;
using Cards;
using Cards.CopyState;
using Cards.Tarots;
using Enums;
using Events;
using Game.Save;
using Managers;
using Telemetry;
using UnityEngine;

namespace DecksOfCards
{
    /// <summary>
    /// Draws cards from the player deck and lays them out in his hand.
    /// </summary>
    ///
    /// <remarks>
    /// The per-level exhaust counters and the run's tarots waiting in the deck are kept here.
    /// </remarks>
    public class PlayerDeckManager : MonoBehaviour
    {
        [SerializeField] private CardHandLayout _cardHandLayout;
        [SerializeField] private DeckOfCardsId _deckOfCardsId;
        [SerializeField] private DeckOfCards _deckOfCards;
        [SerializeField] private Transform _topCardPosition;

        /// <summary>
        /// Exhaust use counts for this level, keyed by CardId. ResetCardLimit and
        /// RestoreFromSnapshot replace the whole dictionary rather than clearing it, and only
        /// exhaust cards are ever counted (see MarkUsed).
        /// </summary>
        private Dictionary<CardId, int> _cardsFlippedDuringThisLevel = new();
        /// <summary>
        /// One entry per tarot copy currently placed in the draw pile, holding the charges it will
        /// carry when drawn. AddTarotToDeck and PutTarotBackInDeck always add an entry and insert a
        /// definition together.
        /// </summary>
        private readonly List<TarotDeckEntry> _deckTarots = new();

        /// <summary>
        /// The build: one entry per card of the player deck, with repetitions.
        /// </summary>
        public List<CardDefinition> GetDeckCardList()
        {
            return _deckOfCards.GetCardList();
        }

        /// <summary>
        /// The cards currently in the player hand, in hand order.
        /// </summary>
        public List<Card> GetHandCardList()
        {
            List<GameObject> handObjects = _cardHandLayout.Cards;
            List<Card> handCards = new List<Card>(handObjects.Count);
            foreach (GameObject handObject in handObjects)
            {
                handCards.Add(handObject.GetComponent<Card>());
            }
            return handCards;
        }

        /// <summary>
        /// The number of cards in the hand.
        /// </summary>
        public int GetHandCardCount()
        {
            return _cardHandLayout.CardCount;
        }

        /// <summary>
        /// Whether this card object is one of the cards in the player hand.
        /// </summary>
        public bool IsInHand(GameObject cardObject)
        {
            return cardObject != null
                   && _cardHandLayout != null
                   && _cardHandLayout.Cards.Contains(cardObject);
        }

        private void Start()
        {
            GameEventDispatcher.OnPlayedCard += OnPlayedCard;
        }

        /// <summary>
        /// Empties the hand, resets the level's card limits and rebuilds the shuffled draw pile from the card set source.
        /// </summary>
        ///
        /// <remarks>
        /// The run's tarots waiting in the deck are shuffled back into the fresh pile.
        /// </remarks>
        public void Initialize(CardIdSet cardSetSource)
        {
            // The hand is purged before the counters reset and the pile is rebuilt, so no card
            // from the previous level stays in the hand.
            ClearDeck();
            Debug.Log("PLAYER DECK MANAGER : Initializing deck with card set source " + cardSetSource.name);
            ResetCardLimit();
            _deckOfCards.Initialize(cardSetSource);
            _deckOfCards.Shuffle();
            // The waiting tarots are inserted after the shuffle, each at its own random position.
            // Their entries stay in _deckTarots so the charges are found again when they are
            // drawn.
            foreach (TarotDeckEntry tarot in _deckTarots)
            {
                InsertTarotDefinition(tarot.CardId);
            }
        }

        /// <summary>
        /// Forgets the run's tarots left in the deck - a new run starts all of its decks back from scratch.
        /// </summary>
        ///
        /// <remarks>
        /// Kept apart from <see cref="Initialize"/>, which is also how a new level starts from its own fresh pile: a tarot added by an
        /// event in the previous level has to stay in the new one.
        /// </remarks>
        public void ClearTarots()
        {
            _deckTarots.Clear();
        }

        /// <summary>
        /// Resets the per level card counters.
        /// </summary>
        ///
        /// <remarks>
        /// Used by the card limit mechanism (internal use only).
        /// </remarks>
        public void ResetCardLimit()
        {
            // A new dictionary means every exhaust card can be drawn again.
            _cardsFlippedDuringThisLevel = new Dictionary<CardId, int>();
            Debug.Log("PLAYER DECK MANAGER : Reset card limit");
        }

        private void ClearDeck()
        {
            _cardHandLayout.Purge();
        }

        /// <summary>
        /// Draws the player's starting cards into the hand.
        /// </summary>
        public void PrepareHand()
        {
            // Each call can draw nothing, when the pile is empty or every attempt is refused, so
            // the hand can start with fewer than StartingCardCount cards. The hand size is not
            // checked here.
            for (int i = 0; i < GlobalManager.GameContext.PlayerInstance.StartingCardCount; i++)
            {
                TurnOneCard();
            }

            // Fired once, after all the starting draws.
            GameEventDispatcher.InvokeOnPlayerHandReset(new PlayerCardHandReset());
        }

        /// <summary>
        /// Draws one card when the hand is not full.
        /// </summary>
        ///
        /// <param name="cardTag">When not null, the draw skips the player deck's other cards until it comes across one carrying this tag.</param>
        public void TurnOneCardIfMissing(CardTagEnum? cardTag = null)
        {
            if (!HandIsFull())
            {
                TurnOneCard(cardTag);
            }
        }

        /// <summary>
        /// Whether the hand holds as many cards as the hand size - what <see cref="TurnOneCardIfMissing"/> checks first.
        /// </summary>
        public bool HandIsFull()
        {
            // Without a layout the hand counts as full, so TurnOneCardIfMissing draws nothing.
            if (_cardHandLayout == null)
            {
                return true;
            }

            // Uses >= so a hand already over CardHandSize, for example after AddCardById or a
            // drawn tarot, also counts as full.
            if (_cardHandLayout.CardCount >= GlobalManager.GameContext.PlayerInstance.CardHandSize)
            {
                Debug.Log($"PLAYER DECK MANAGER : Hand is full {_cardHandLayout.CardCount}/{GlobalManager.GameContext.PlayerInstance.CardHandSize}");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Draws the next card of the deck and adds it to the hand.
        /// </summary>
        ///
        /// <remarks>
        /// <para>
        /// A card over its max-per-hand limit, or an exhaust card already used this level, isn't taken: the draw goes on with the
        /// next card, bounded by a fixed number of attempts.
        /// </para>
        /// <para>
        /// With cardTag, the draw skips the player deck's other cards until it comes across one carrying the tag.
        /// </para>
        /// </remarks>
        public void TurnOneCard(CardTagEnum? cardTag = null)
        {
            if (!_deckOfCards.HasCardLeft)
            {
                Debug.LogWarning("PLAYER DECK MANAGER : No card left");
                return;
            }

            CardDefinition topCardDefinition = null;
            // Each attempt consumes one card from the pile. Unlike a tarot, a refused ordinary
            // card is not reinserted here. The cap of 100 keeps the loop finite.
            for (int attempt = 0; attempt < 100; attempt++)
            {
                topCardDefinition = _deckOfCards.GetNextCard();

                // a tarot without the wanted tag goes back into the deck; otherwise it is dealt into the hand
                if (topCardDefinition != null && topCardDefinition.Tarot)
                {
                    // The charges are taken, and the entry removed, before the tag check. A tarot
                    // that is put back gets a fresh entry with the same charges.
                    int charges = TakeDeckTarotCharges(topCardDefinition);

                    if (cardTag.HasValue && !topCardDefinition.CardTag.HasFlag(cardTag.Value))
                    {
                        PutTarotBackInDeck(topCardDefinition, charges);
                        topCardDefinition = null;
                        continue;
                    }

                    // fromDraw is true, so a drawn tarot skips the hand-full check. On Charged,
                    // where a single-copy tarot was merged into the one in hand, or on Refused,
                    // the tarot has left the deck and the loop keeps looking for another card.
                    TarotCreationResult result = CreateTarotInHand(topCardDefinition, charges, true);
                    if (result == TarotCreationResult.Created)
                    {
                        return;
                    }
                    topCardDefinition = null;
                    continue;
                }

                if (topCardDefinition != null && (!cardTag.HasValue || topCardDefinition.CardTag.HasFlag(cardTag.Value)))
                {
                    // A card is accepted only if it also passes the per-hand and exhaust limits.
                    // Otherwise the next attempt draws again.
                    if (CardIsAllowed(topCardDefinition))
                    {
                        break;
                    }
                }
                topCardDefinition = null;
            }

            // Null when no attempt drew a card that the hand takes.
            if (topCardDefinition == null)
            {
                Debug.LogWarning("PLAYER DECK MANAGER : No card definition found for the top card after max iterations");
                return;
            }

            GameObject topCard = GlobalManager.CardManager.SpawnCard(topCardDefinition, _topCardPosition, _deckOfCardsId);
            _cardHandLayout.AddCard(topCard);
        }

        private bool CardIsAllowed(CardDefinition cardDefinition)
        {
            // A MaxPerHand of 0 or less means no limit. With MaxPerHand 2 and two copies already
            // in hand, the count is 2 >= 2 and the card is refused.
            if (cardDefinition.MaxPerHand > 0
                && _cardHandLayout.CountCopies(cardDefinition) >= cardDefinition.MaxPerHand)
            {
                Debug.Log($"PLAYER DECK MANAGER : Card {cardDefinition.Title} is not allowed in hand because it has already reached its max per hand limit ({cardDefinition.MaxPerHand})");
                return false;
            }

            // An exhaust card is refused once its level count reaches 1, until the counters are
            // reset or restored.
            if (cardDefinition.Exhaust && IsUsedSinceReset(cardDefinition.CardId))
            {
                Debug.Log($"PLAYER DECK MANAGER : Card {cardDefinition.Title} is not allowed in hand because it has Exhaust and was already used since the last reset");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Whether the card has already been used once since the level last started.
        /// </summary>
        ///
        /// <remarks>
        /// For an exhaust card, that is its whole level limit - once it has been played, it is not drawn again this level.
        /// </remarks>
        private bool IsUsedSinceReset(CardId cardId)
        {
            return _cardsFlippedDuringThisLevel.TryGetValue(cardId, out int count) && count >= 1;
        }

        private void MarkUsed(CardDefinition definition)
        {
            // Only exhaust cards with a real CardId are counted. CardId.NONE and ordinary cards
            // never enter the dictionary.
            if (definition == null || !definition.Exhaust || definition.CardId == CardId.NONE)
            {
                return;
            }

            // A missing key leaves count at 0, so the first use stores 1.
            _cardsFlippedDuringThisLevel.TryGetValue(definition.CardId, out int count);
            _cardsFlippedDuringThisLevel[definition.CardId] = count + 1;
        }

        /// <summary>
        /// Adds a tarot card to the player hand - drawn, or given from elsewhere.
        /// </summary>
        ///
        /// <remarks>
        /// <para>
        /// A single-copy tarot already in the hand is recharged with the given charges instead of being doubled.
        /// </para>
        /// <para>
        /// A tarot that does not come from a draw is lost when the hand is full. Otherwise the card is spawned, added to the hand
        /// with its charges, and the <see cref="ITarotEnterHandEffect"/> components of its definition are fired.
        /// </para>
        /// </remarks>
        public TarotCreationResult CreateTarotInHand(CardDefinition definition, int charges, bool fromDraw = false)
        {
            // The merge happens before the hand-full check, so a single-copy tarot can be
            // recharged even when the hand is full. Negative charges are treated as 0.
            if (definition.TarotSingleCopy && TryFindTarotInHand(definition.CardId, out Card copy))
            {
                // SetTarotCharges returns the charges it could not keep, which is only logged.
                int lost = copy.SetTarotCharges(copy.TarotCharges + Mathf.Max(0, charges));
                Debug.Log($"PLAYER DECK MANAGER : tarot {definition.CardId} already in hand, now {copy.TarotCharges} charge(s)" + (lost > 0 ? $"; {lost} over the maximum lost" : string.Empty));
                return TarotCreationResult.Charged;
            }

            // A drawn tarot has already left the deck, so it is always spawned. Only a tarot given
            // from elsewhere can be dropped for lack of room.
            if (!fromDraw && HandIsFull())
            {
                Debug.LogWarning($"PLAYER DECK MANAGER : hand is full, tarot {definition.CardId} ({charges} charge(s)) is lost.");
                return TarotCreationResult.LostHandFull;
            }

            GameObject tarotObject = GlobalManager.CardManager.SpawnCard(definition, _topCardPosition, _deckOfCardsId);
            // On Refused the hand is left unchanged.
            if (tarotObject == null || !tarotObject.TryGetComponent(out Card tarotCard))
            {
                return TarotCreationResult.Refused;
            }

            // The card joins the hand before its charges are set and before the enter-hand effects
            // run, so the effects see it in the hand.
            _cardHandLayout.AddCard(tarotObject);
            int lostCharges = tarotCard.SetTarotCharges(charges);
            Debug.Log($"PLAYER DECK MANAGER : tarot {definition.CardId} created in hand with {tarotCard.TarotCharges} charge(s)" + (lostCharges > 0 ? $"; {lostCharges} over the maximum lost" : string.Empty));

            RunEnterHandEffects(definition, tarotCard);

            return TarotCreationResult.Created;
        }

        private static void RunEnterHandEffects(CardDefinition definition, Card card)
        {
            // Each effect is isolated: one that throws is logged, and the remaining effects and
            // the creation still go ahead.
            foreach (ITarotEnterHandEffect effect in definition.GetComponents<ITarotEnterHandEffect>())
            {
                try
                {
                    effect.OnEnteredHand(card);
                }
                catch (System.Exception exception)
                {
                    Debug.LogException(exception);
                }
            }
        }

        // ----------------------------------------------------------- tarots in the deck

        /// <summary>
        /// Puts a tarot in the player deck: it is drawn with the rest, and <see cref="CreateTarotInHand"/> creates it in the hand.
        /// </summary>
        ///
        /// <remarks>
        /// With <see cref="CardDefinition.TarotSingleCopy"/>, a tarot already in the deck is recharged instead of being doubled.
        /// </remarks>
        public void AddTarotToDeck(CardDefinition definition, int charges)
        {
            // The charges are clamped on entry, and the merged sum is clamped again, so an entry
            // never holds more than the definition allows.
            int effective = TarotOperations.ClampCharges(definition, charges);

            if (definition.TarotSingleCopy)
            {
                TarotDeckEntry existing = _deckTarots.Find(entry => entry.CardId == definition.CardId);
                if (existing != null)
                {
                    existing.Charges = TarotOperations.ClampCharges(definition, existing.Charges + effective);
                    Debug.Log($"PLAYER DECK MANAGER : tarot {definition.CardId} already in the deck, now {existing.Charges} charge(s).");
                    return;
                }
            }

            // The entry and the pile copy are added together. TakeDeckTarotCharges later removes
            // the entry when that copy is drawn.
            _deckTarots.Add(new TarotDeckEntry { CardId = definition.CardId, Charges = effective });
            _deckOfCards.InsertCardAtRandom(definition);
            Debug.Log($"PLAYER DECK MANAGER : tarot {definition.CardId} shuffled into the deck with {effective} charge(s).");
        }

        /// <summary>
        /// Destroys the tarots still in the hand - a tarot does not survive the floor it was played in.
        /// </summary>
        ///
        /// <remarks>
        /// Called when the floor ends, before the next one draws its hand.
        /// </remarks>
        public void DestroyTarotsInHand()
        {
            // GetHandCardList returns a new list, so removing cards from the layout inside this
            // loop does not change what is being iterated.
            List<Card> handCards = GetHandCardList();
            foreach (Card card in handCards)
            {
                if (card == null || !card.IsTarot)
                {
                    continue;
                }

                Debug.Log($"PLAYER DECK MANAGER : floor ended, tarot {card.CardId} in hand destroyed.");
                RemoveCardFromHand(card.gameObject);
            }
        }

        private bool TryFindTarotInHand(CardId cardId, out Card copy)
        {
            foreach (Card card in GetHandCardList())
            {
                if (card != null && card.IsTarot && card.CardId == cardId)
                {
                    copy = card;
                    return true;
                }
            }

            copy = null;
            return false;
        }

        private int TakeDeckTarotCharges(CardDefinition definition)
        {
            // The first entry with this CardId is taken. With several copies of a tarot that is
            // not single-copy, charges are matched to draws by entry order, not by copy.
            int index = _deckTarots.FindIndex(entry => entry.CardId == definition.CardId);
            if (index < 0)
            {
                // A tarot drawn with no waiting entry comes in with its full TarotMaxCharges.
                return definition.TarotMaxCharges;
            }

            int charges = _deckTarots[index].Charges;
            _deckTarots.RemoveAt(index);
            return charges;
        }

        private void PutTarotBackInDeck(CardDefinition definition, int charges)
        {
            // A put-back tarot gets a new entry at the end of the list and a new random place in
            // the pile.
            _deckTarots.Add(new TarotDeckEntry { CardId = definition.CardId, Charges = charges });
            _deckOfCards.InsertCardAtRandom(definition);
        }

        private void InsertTarotDefinition(CardId cardId)
        {
            CardDefinition definition = GlobalManager.GameContext.PlayerInstance.ResolveCard(cardId);
            if (definition == null)
            {
                // Only the pile copy is skipped. The entry itself stays in _deckTarots.
                Debug.LogWarning($"PLAYER DECK MANAGER : tarot {cardId} waiting in the deck is not in the card database; dropped.");
                return;
            }

            _deckOfCards.InsertCardAtRandom(definition);
        }

        /// <summary>
        /// The player deck's cards still waiting to be drawn - the draw pile, as CardIds.
        /// </summary>
        public List<CardId> GetDeckCardIds()
        {
            return _deckOfCards.GetRemainingCardIds();
        }

        /// <summary>
        /// Copies the run's deck of tarots.
        /// </summary>
        ///
        /// <remarks>
        /// Read by the outside world instead of borrowing the list.
        /// </remarks>
        public List<TarotDeckEntry> GetDeckTarots()
        {
            // New entries are built so that callers cannot change the charges kept here.
            List<TarotDeckEntry> copies = new List<TarotDeckEntry>(_deckTarots.Count);
            foreach (TarotDeckEntry entry in _deckTarots)
            {
                copies.Add(new TarotDeckEntry { CardId = entry.CardId, Charges = entry.Charges });
            }
            return copies;
        }

        /// <summary>
        /// The charges left on each tarot of the hand, in hand order (0 for the other cards).
        /// </summary>
        public List<int> GetHandTarotCharges()
        {
            // Objects without a Card are skipped. Index i matches hand position i only while every
            // hand object has a Card, which RestoreFromSnapshot relies on.
            List<int> charges = new List<int>(_cardHandLayout.CardCount);
            foreach (GameObject cardObject in _cardHandLayout.Cards)
            {
                if (cardObject != null && cardObject.TryGetComponent(out Card card))
                {
                    charges.Add(card.IsTarot ? card.TarotCharges : 0);
                }
            }
            return charges;
        }

        /// <summary>
        /// The card-local copy-use ledger of each card of the hand, in hand order (empty ledger for untouched cards).
        /// </summary>
        public List<CardCopyCountersRecord> GetHandCopyCounters()
        {
            // Same position rule as GetHandTarotCharges.
            List<CardCopyCountersRecord> counters = new List<CardCopyCountersRecord>(_cardHandLayout.CardCount);
            foreach (GameObject cardObject in _cardHandLayout.Cards)
            {
                if (cardObject != null && cardObject.TryGetComponent(out Card card))
                {
                    counters.Add(new CardCopyCountersRecord { Entries = card.CopyCounters.ToEntryList() });
                }
            }
            return counters;
        }

        /// <summary>
        /// The CardIds of the cards currently in the player hand, in hand order.
        /// </summary>
        public List<CardId> GetHandCardIds()
        {
            // Same position rule as GetHandTarotCharges.
            List<CardId> cardIds = new List<CardId>(_cardHandLayout.CardCount);
            foreach (GameObject cardObject in _cardHandLayout.Cards)
            {
                if (cardObject != null && cardObject.TryGetComponent(out Card card))
                {
                    cardIds.Add(card.CardId);
                }
            }
            return cardIds;
        }

        /// <summary>
        /// The exhaust use counters of the level, for the snapshot.
        /// </summary>
        public List<CardFlipEntry> GetCardsFlippedDuringThisLevel()
        {
            List<CardFlipEntry> entries = new List<CardFlipEntry>(_cardsFlippedDuringThisLevel.Count);
            foreach (KeyValuePair<CardId, int> pair in _cardsFlippedDuringThisLevel)
            {
                entries.Add(new CardFlipEntry { CardId = pair.Key, Count = pair.Value });
            }
            return entries;
        }

        /// <summary>
        /// Rebuilds the hand from a snapshot: the exhaust counters, the player deck's source and left pile, the tarots waiting
        /// in the deck, and the hand itself with its copy-use ledgers and tarot charges.
        /// </summary>
        public void RestoreFromSnapshot(DeckSnapshot deckSnapshot)
        {
            // The hand is purged first, so restored cards are not added on top of the current
            // ones.
            ClearDeck();

            _cardsFlippedDuringThisLevel = new Dictionary<CardId, int>();
            foreach (CardFlipEntry flipEntry in deckSnapshot.CardsFlippedDuringThisLevel)
            {
                // When an id appears twice in the snapshot, the last count wins.
                _cardsFlippedDuringThisLevel[flipEntry.CardId] = flipEntry.Count;
            }

            // The card set must be updated before PrepareLoopSource reads PlayerInstance.CardSet
            // and before the left pile is restored.
            RestorePlayerDeckSource(deckSnapshot.PlayerDeckSource);
            _deckOfCards.PrepareLoopSource(GlobalManager.GameContext.PlayerInstance.CardSet);
            _deckOfCards.RestoreFromCardIds(deckSnapshot.PlayerDeckOrder);

            // The entries are added as they are, not copied, so later recharges change the
            // snapshot's entry objects too.
            _deckTarots.Clear();
            if (deckSnapshot.DeckTarots != null)
            {
                _deckTarots.AddRange(deckSnapshot.DeckTarots);
            }

            // handIndex advances even when a card fails to resolve, so ledgers and charges stay
            // aligned with the snapshot's positions.
            for (int handIndex = 0; handIndex < deckSnapshot.Hand.Count; handIndex++)
            {
                GameObject handCard = AddCardById(deckSnapshot.Hand[handIndex]);
                if (handCard == null || !handCard.TryGetComponent(out Card card))
                {
                    continue;
                }

                // the persisted counter ledger travels with the hand position (absent in pre-ledger snapshots: fresh ledger)
                if (deckSnapshot.HandCopyCounters != null && handIndex < deckSnapshot.HandCopyCounters.Count)
                {
                    List<CardCounterEntry> entries = deckSnapshot.HandCopyCounters[handIndex]?.Entries;
                    if (entries != null && entries.Count > 0)
                    {
                        card.CopyCounters.CopyFrom(entries);
                    }
                }

                // Restored tarots bypass CreateTarotInHand, so their ITarotEnterHandEffect
                // components are not fired again. Missing charges fall back to the maximum.
                if (card.IsTarot)
                {
                    int charges = deckSnapshot.HandTarotCharges != null && handIndex < deckSnapshot.HandTarotCharges.Count
                        ? deckSnapshot.HandTarotCharges[handIndex]
                        : card.Definition.TarotMaxCharges;
                    card.SetTarotCharges(charges);
                }
            }

            // Fired only after the whole hand is rebuilt.
            GameEventDispatcher.InvokeOnPlayerHandReset(new PlayerCardHandReset());
        }

        /// <summary>
        /// Points the player's card set at the run deck recorded in the snapshot, before the left pile is rebuilt.
        /// </summary>
        ///
        /// <remarks>
        /// Without a recorded run deck, the player's current card set is kept as it is.
        /// </remarks>
        private static void RestorePlayerDeckSource(List<CardId> recorded)
        {
            CardIdSet cardSet = GlobalManager.GameContext.PlayerInstance.CardSet;
            if (cardSet == null)
            {
                return;
            }

            // An empty list is treated the same as no list at all.
            if (recorded == null || recorded.Count == 0)
            {
                Debug.Log("PLAYER DECK MANAGER : snapshot records no run deck; keeping the account's current deck for this run.");
                return;
            }

            // names the current database no longer loads are dropped
            List<CardId> resolvable = new List<CardId>(recorded.Count);
            foreach (CardId cardId in recorded)
            {
                // Unknown ids are dropped. The remaining ids keep their order and any repeats.
                if (GlobalManager.CardDatabase.GetPrefab(cardId) == null)
                {
                    Debug.LogWarning($"PLAYER DECK MANAGER : snapshot's run deck names {cardId}, which the card database no longer loads; dropped.");
                    continue;
                }

                resolvable.Add(cardId);
            }

            // The existing card set is changed in place, so every holder of PlayerInstance.CardSet
            // sees the restored list.
            cardSet.SetCardIdList(resolvable);
        }

        /// <summary>
        /// Spawns a card by its definition matching the given CardId into the player hand.
        /// </summary>
        ///
        /// <remarks>
        /// Goes through the player's source rather than <see cref="CardDatabase"/> directly, so a card the build has
        /// already bound resolves to the player's copy.
        /// </remarks>
        public GameObject AddCardById(CardId cardId)
        {
            // No hand-size check is done here, so this can push the hand past CardHandSize.
            CardDefinition definition = GlobalManager.GameContext.PlayerInstance.ResolveCard(cardId);
            if (definition == null)
            {
                Debug.LogWarning($"PLAYER DECK MANAGER : No card definition found for CardId {cardId}");
                return null;
            }

            GameObject cardObject = GlobalManager.CardManager.SpawnCard(definition, _topCardPosition, _deckOfCardsId);
            _cardHandLayout.AddCard(cardObject);
            return cardObject;
        }

        /// <summary>
        /// Records telemetry and notifies the other hand cards while the discarded card is still in
        /// the hand, then removes it.
        /// </summary>
        public void DiscardCard(GameObject cardObject, bool despawn = true)
        {
            // telemetry: record the discard
            if (RunTelemetryCollector.Current != null)
            {
                RunTelemetryCollector.Current.RecordDiscard(cardObject);
            }

            // the other cards of the hand learn about this discard before the card leaves the hand
            NotifyDiscard(cardObject);

            if (despawn)
            {
                RemoveCardFromHand(cardObject); // card disappears with animation
            }
            else
            {
                // Only the layout drops the card. This manager does not despawn it.
                _cardHandLayout.RemoveCard(cardObject); // old card remains as is, will disappear with discard pile animation
            }
        }

        /// <summary>
        /// Reports a discard to the cards left in the hand: each holder of <see cref="ICardDiscardListener"/> on a hand card (other than
        /// the discarded card itself) is told <see cref="ICardDiscardListener.OnHandCardDiscarded"/>.
        /// </summary>
        ///
        /// <remarks>
        /// A listener that throws is logged, never allowed to break the discard.
        /// </remarks>
        private void NotifyDiscard(GameObject discardedObject)
        {
            // A discarded object without a Card notifies no one.
            if (discardedObject == null || !discardedObject.TryGetComponent(out Card discarded))
            {
                return;
            }

            // The hand list is copied, so a listener that changes the hand does not break this
            // loop.
            foreach (Card card in GetHandCardList())
            {
                if (card == null || card == discarded || card.Definition == null)
                {
                    continue;
                }

                foreach (ICardDiscardListener listener in card.Definition.GetComponents<ICardDiscardListener>())
                {
                    try
                    {
                        listener.OnHandCardDiscarded(card, discarded);
                    }
                    catch (System.Exception exception)
                    {
                        Debug.LogException(exception);
                    }
                }
            }
        }

        /// <summary>
        /// Spawns a card by id into the hand, carrying its copy-use ledger.
        /// </summary>
        ///
        /// <remarks>
        /// The counterpart of <see cref="DiscardCard"/>: brings a discarded card back into the hand with its own copy-state counters.
        /// </remarks>
        public GameObject ReturnToHand(CardId cardId, CardCopyCounters counters)
        {
            // Like AddCardById, this does not check the hand size.
            CardDefinition definition = GlobalManager.GameContext.PlayerInstance.ResolveCard(cardId);
            if (definition == null)
            {
                Debug.LogWarning($"PLAYER DECK MANAGER : cannot return {cardId} to the hand; no definition resolves it.");
                return null;
            }

            GameObject cardObject = GlobalManager.CardManager.SpawnCard(definition, _topCardPosition, _deckOfCardsId);
            if (cardObject == null)
            {
                return null;
            }

            // With null counters the card keeps a fresh ledger.
            if (counters != null && cardObject.TryGetComponent(out Card card))
            {
                card.CopyCounters.CopyFrom(counters.Entries);
            }

            // The ledger is copied before the card joins the hand.
            _cardHandLayout.AddCard(cardObject);
            Debug.Log($"PLAYER DECK MANAGER : {cardId} returned to the hand.");
            return cardObject;
        }

        // Called by the GameEventDispatcher.OnPlayedCard delegate when this deck's cards are played.
        public void OnPlayedCard(PlayedCardEvent eventData)
        {
            // Played cards from other decks are ignored.
            if (!eventData.DeckOfCardsId.Equals(DeckOfCardsId.PLAYER_DECK))
            {
                return;
            }

            // an exhaust card played from this hand counts against its level limit
            if (eventData.PlayedCardObject != null && eventData.PlayedCardObject.TryGetComponent(out Card playedCard))
            {
                MarkUsed(playedCard.Definition);
            }

            // The play is counted before the card leaves the layout.
            _cardHandLayout.RemoveCard(eventData.PlayedCardObject);
        }

        /// <summary>
        /// Counts the card against its exhaust limit even though it was not played, then removes it
        /// like DiscardCard does.
        /// </summary>
        public void ExhaustFromHand(Card card, bool despawn = true)
        {
            if (card == null)
            {
                return;
            }

            MarkUsed(card.Definition);

            if (despawn)
            {
                RemoveCardFromHand(card.gameObject);
            }
            else
            {
                _cardHandLayout.RemoveCard(card.gameObject);
            }
        }

        public void RemoveFirstCard()
        {
            // Does not count toward exhaust limits and does not despawn the card here.
            _cardHandLayout.RemoveFirstCard();
        }

        public void RemoveCardFromHand(GameObject cardObject)
        {
            if (cardObject == null)
            {
                return;
            }
            // The card leaves the layout first, so hand counts drop at once while it despawns.
            _cardHandLayout.RemoveCard(cardObject);
            GlobalManager.CardManager.DespawnCard(cardObject, 1f); // card disappears with animation
        }
    }
}
