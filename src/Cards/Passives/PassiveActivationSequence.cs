using System;
using System.Collections.Generic;
using DG.Tweening;
using GameEvents;
using Interaction;
using Visual.ActionVisualControllers;
using UnityEngine;
using Visual;
using Helpers;
using Managers;

namespace Cards.Passives
{
    //
    // One passive activation played as a GameEvent: it takes the Passive card and the paid cards out of the
    // hand's layout, raises them towards the camera, burns them, and holds the passive's strike until one of
    // its states lets it go. Sequences queue, so only the one at the head of the queue plays.
    //
    // PlayEntering stages a card arriving in the hand instead: it is shown raised where it arrives, then handed
    // back to the hand's layout, and it is never burnt.
    //
    [RequireComponent(typeof(GameEventController))]
    public class PassiveActivationSequence : MonoBehaviour
    {
        /// <summary>
        /// Only PlayEntering reads these. Play takes its cards where they stand, and the raise
        /// states move them from there.
        /// </summary>
        [Header("Entering the hand (PlayEntering only: a tarot staged on arrival, Tormentum)")]
        [Tooltip("Where the card appears the instant it is taken, as a raise from the hand's centre: 0 = the hand, 1 = the zoom of a viewed card.")]
        [SerializeField, Range(0f, 1.5f)]
        private float _entryRaiseFraction = 0.9f;
        [Tooltip("How much the card faces the camera where it appears: 0 = as it lies in the hand, 1 = facing it.")]
        [SerializeField, Range(0f, 1f)]
        private float _entryFaceCamera = 1f;
        [Tooltip("Added to that position, in the space of the hand's cards. A smaller Z than the rise state's offset puts it lower, so it rises.")]
        [SerializeField]
        private Vector3 _entryOffset = new Vector3(0f, 0f, 7f);
        [Tooltip("Multiplies the card's own scale where it appears.")]
        [SerializeField, Min(0.01f)]
        private float _entryScale = 1f;

        // The cards entering the hand with PlayEntering, until each is handed back; and the ones already
        // handed back, so the second return of a card is a no-op.
        private readonly HashSet<Card> _returning = new HashSet<Card>();
        private readonly HashSet<Card> _returned = new HashSet<Card>();

        // The strike held back until the sequence lets it go, and how many such strikes are held at once
        // over all sequences.
        public static bool HasPendingStrike => _pendingStrikes > 0;
        /// <summary>
        /// Shared by all sequences. It rises only in PlayEntering, when a strike is held, and falls
        /// once for that strike, in Strike or in OnDisable, so HasPendingStrike stays true until
        /// every held strike has run or been dropped.
        /// </summary>
        private static int _pendingStrikes;
        private System.Action _strike;
        private Card _passiveCard;

        // Each taken card's colliders and whether they were enabled, restored when the card is handed back.
        private readonly Dictionary<Collider, bool> _colliderStates = new Dictionary<Collider, bool>();

        private readonly List<Card> _paidCards = new List<Card>();
        private readonly Dictionary<Card, Pose> _restingPoses = new Dictionary<Card, Pose>();
        private readonly Dictionary<Card, Vector3> _baseScales = new Dictionary<Card, Vector3>();
        private readonly List<CardMove> _moves = new List<CardMove>();
        private readonly List<PendingBurn> _pendingBurns = new List<PendingBurn>();
        private readonly HashSet<Card> _burnt = new HashSet<Card>();
        /// <summary>
        /// Spawn order. A sequence joins in Take and leaves only in OnDisable, so every later
        /// sequence waits at its queue state until the head is disabled.
        /// </summary>
        private static readonly List<PassiveActivationSequence> Queue = new List<PassiveActivationSequence>();

        // True while this sequence is at the head of the queue: one playing passive at a time.
        public bool IsFirstInQueue => Queue.Count > 0 && Queue[0] == this;

        //
        // True when the prefab is a passive activation sequence.
        public static bool CanPlay(GameObject prefab) =>
            prefab != null && prefab.GetComponent<PassiveActivationSequence>() != null;

        //
        // Stage the passive: spawn the sequence and hand it the Passive card and the paid cards.
        // passiveCard may be null for sequences that do not involve the passive card itself.
        public static void Play(GameObject prefab, Transform parent, Card passiveCard, IReadOnlyList<Card> paidCards)
        {
            // Take runs straight after the spawn, so the cards are taken and the sequence queued
            // in the same frame.
            GameEventManager.SpawnGameEvent(prefab, parent, passiveCard != null ? passiveCard.gameObject : null)
                .GetComponent<PassiveActivationSequence>().Take(passiveCard, paidCards);
        }

        //
        // Stage an entering card: shown immediately raised towards the camera where it arrives, then handed
        // back to the hand by the sequence's states (PassiveActivationStateReturnToHand).
        //
        // strike: held until the sequence strikes.
        //
        public static void PlayEntering(GameObject prefab, Transform parent, Card card, System.Action strike = null)
        {
            if (card == null) return;

            // The entering card is taken as the passive card, so the PASSIVE_CARD target reaches
            // it and no cards are paid.
            var sequence = GameEventManager.SpawnGameEvent(prefab, parent, card.gameObject)
                .GetComponent<PassiveActivationSequence>();
            // Marked as entering so Burn and OnDisable never burn it.
            sequence._returning.Add(card);
            sequence.Take(card, Array.Empty<Card>());
            // Must follow Take: PlaceAtEntry reads the resting pose and base scale that Take
            // records.
            sequence.PlaceAtEntry(card);
            // A null strike holds nothing and leaves the shared count alone.
            if (strike != null) { sequence._strike = strike; _pendingStrikes++; }
        }

        // True when this prefab is a sequence that also carries a strike state, so a held strike can be run by it.
        public static bool CanStrike(GameObject prefab) =>
            CanPlay(prefab) && prefab.GetComponentInChildren<PassiveActivationStateStrike>(true) != null;

        //
        // Run the held strike and release its count. Idempotent: a second call does nothing.
        //
        public void Strike()
        {
            // The strike is cleared and its count released before it runs. A strike that calls
            // Strike again, or throws, cannot run twice or leave the count raised.
            var strike = _strike;
            if (strike == null) return;

            _strike = null;
            _pendingStrikes--;
            strike();
        }

        // The cards one of the sequence's state actions is asked about.
        public IEnumerable<Card> CardsOf(PassiveActivationTarget target)
        {
            // Any target other than PASSIVE_CARD means the paid cards.
            if (target == PassiveActivationTarget.PASSIVE_CARD)
            {
                if (_passiveCard != null)
                    yield return _passiveCard;
            }
            else
            {
                // Paid cards are yielded in the order the caller gave them. The raise and burn
                // states stagger them left to right in that order. Destroyed cards compare equal
                // to null and are skipped.
                foreach (var card in _paidCards)
                    if (card != null)
                        yield return card;
            }
        }

        /// <summary>
        /// Paid cards first, then the passive card.
        /// </summary>
        IEnumerable<Card> AllCards()
        {
            foreach (var card in CardsOf(PassiveActivationTarget.PAID_CARDS))
                yield return card;

            foreach (var card in CardsOf(PassiveActivationTarget.PASSIVE_CARD))
                yield return card;
        }

        void Take(Card passiveCard, IReadOnlyList<Card> paidCards)
        {
            _passiveCard = passiveCard;
            // An empty list is allowed. PlayEntering passes one.
            _paidCards.AddRange(paidCards);

            foreach (var card in AllCards())
            {
                // The pose the layout holds the card at, else where it stands now.
                var cardObject = card.gameObject;
                // The pose is recorded once, at take time. Every later raise starts from it, not
                // from where the card has moved since.
                var resting = CardHelper.TryGetCardReadyPosition(cardObject, out var cardPosition) ? cardPosition : card.transform.localPosition;
                var restingRotation = CardHelper.TryGetCardReadyRotation(cardObject, out var cardRotation) ? cardRotation : card.transform.localRotation;
                _restingPoses[card] = new Pose(resting, restingRotation);
                _baseScales[card] = card.transform.localScale;

                // The card's smoothing is off while the sequence moves it. ReturnToHand turns it
                // back on.
                PositionHelper.DisableSmoothPosition(cardObject);
                foreach (var interactionController in cardObject.GetComponentsInChildren<InteractionController>(true))
                    interactionController.enabled = false;

                foreach (var collider in cardObject.GetComponentsInChildren<Collider>(true))
                {
                    // The previous state is kept so ReturnToHand restores colliders that were off
                    // as off, instead of enabling them all.
                    _colliderStates[collider] = collider.enabled;
                    collider.enabled = false;
                }
            }

            Queue.Add(this);
        }

        //
        // An entering card's place: its resting spot moved to the hand's centre, raised towards the camera,
        // turned to face it and scaled by the entry settings.
        //
        void PlaceAtEntry(Card card)
        {
            if (card == null || !_restingPoses.TryGetValue(card, out var resting)) return;

            // x = 0 is the hand's centre in the space of the hand's cards. A card resting at (-25,
            // 0, 3) enters from (0, 0, 3).
            resting.position = new Vector3(0f, resting.position.y, resting.position.z);
            CardRaiseLine.TryGetRaisedPose(card.transform, resting.position, out var raised, out var raisedRotation);

            var transform = card.transform;
            // Unclamped, so fractions above 1 pass the viewed-card zoom. With z resting 0, raised
            // 20, fraction 0.9 and offset z 7, the card lands at z 25.
            transform.localPosition = Vector3.LerpUnclamped(resting.position, raised, _entryRaiseFraction) + _entryOffset;
            transform.localRotation = Quaternion.SlerpUnclamped(resting.rotation, raisedRotation, _entryFaceCamera);
            // Relative to the scale recorded at take time.
            transform.localScale = _baseScales[card] * _entryScale;
        }

        //
        // Hand an entering card back: restore its scale, its interaction controllers, its colliders and its
        // smoothing, aimed at the pose the layout holds for it.
        //
        public void ReturnToHand(Card card)
        {
            // Only PlayEntering cards are handed back, and each only once: HashSet.Add is false
            // for a card already returned.
            if (card == null || !_returning.Contains(card) || !_returned.Add(card)) return;

            // Any pending raise is dropped, or Update would keep pinning the card to that move's
            // target after it is handed back.
            _moves.RemoveAll(move => move.Card == card);

            var cardObject = card.gameObject;
            // Scale is set outright. Position and rotation are left to the smoother's targets
            // below.
            if (_baseScales.TryGetValue(card, out var baseScale))
                card.transform.localScale = baseScale;

            // Interactable again: the controllers were switched off while this sequence played.
            foreach (var interactionController in cardObject.GetComponentsInChildren<InteractionController>(true))
                interactionController.enabled = true;

            // Only colliders recorded in Take are touched. Any added to the card since keep their
            // state.
            foreach (var collider in cardObject.GetComponentsInChildren<Collider>(true))
                if (_colliderStates.TryGetValue(collider, out bool enabled))
                    collider.enabled = enabled;

            if (cardObject.TryGetComponent(out PositionSmoother smoother))
            {
                //
                // Back to the layout's own control.
                smoother.EnableSmoothing();

                if (CardHelper.TryGetCardReadyPosition(cardObject, out var readyPosition))
                    smoother.SetTargetLocalPosition(readyPosition, 0f);

                if (CardHelper.TryGetCardReadyRotation(cardObject, out var readyRotation))
                    smoother.SetTargetLocalRotation(readyRotation, 0f);
            }
        }

        // True for a card the sequence holds, with where it rested when it was taken; false for any other card.
        public bool TryGetRestingPosition(Card card, out Vector3 position)
        {
            // On false the position is Vector3.zero.
            position = default;
            if (card == null || !_restingPoses.TryGetValue(card, out var pose))
                return false;

            position = pose.position;
            return true;
        }

        //
        // Have the card move to its target pose: over duration seconds after delay, along the ease curve,
        // raised towards the camera (0 = where the card rests, 1 = where a viewed card stands), turned by
        // faceCamera, moved by offset and its scale multiplied by scale.
        //
        // restingX, when set, replaces the x of the resting position the raise starts from; its height and
        // depth are unchanged.
        //
        public void Raise(Card card, float raiseFraction, float faceCamera, Vector3 offset, float scale, float delay,
            float duration, AnimationCurve ease, float? restingX = null)
        {
            // Burnt cards and cards this sequence never took are ignored.
            if (card == null || _burnt.Contains(card) || !_restingPoses.TryGetValue(card, out var resting)) return;

            // The row layout passes restingX to spread cards side by side without changing their
            // height or depth.
            if (restingX != null)
                resting.position = new Vector3(restingX.Value, resting.position.y, resting.position.z);

            CardRaiseLine.TryGetRaisedPose(card.transform, resting.position, out var raisedPosition, out var raisedRotation);

            // A card has at most a single pending move: raising again supersedes the last one.
            _moves.RemoveAll(move => move.Card == card);
            _moves.Add(new CardMove
            {
                Card = card,
                StartTime = Time.time + Mathf.Max(0f, delay),
                Duration = Mathf.Max(0f, duration),
                Ease = ease,
                ToPosition = Vector3.LerpUnclamped(resting.position, raisedPosition, raiseFraction) + offset,
                ToRotation = Quaternion.SlerpUnclamped(resting.rotation, raisedRotation, faceCamera),
                ToScale = _baseScales[card] * scale
            });
        }

        //
        // Burn the card at speed after delay seconds. While it burns it keeps drifting the way its raise moved
        // it, at riseWhileBurning times the raise's average speed, and it is despawned through the card manager
        // (or destroyed when there is none). A card entering the hand is never burnt.
        //
        public void Burn(Card card, float speed, float delay, float riseWhileBurning = 0f)
        {
            // Entering cards are never burnt, and a card burns only once.
            if (card == null || _burnt.Contains(card) || _returning.Contains(card)) return;

            // A card has at most a single pending burn: burning again supersedes the last one.
            _pendingBurns.RemoveAll(burn => burn.Card == card);
            // Time is absolute, so a burn fires delay seconds after this call whatever the frame
            // rate.
            _pendingBurns.Add(new PendingBurn { Card = card, Speed = speed, Time = Time.time + Mathf.Max(0f, delay), RiseWhileBurning = riseWhileBurning });
        }

        void Update()
        {
            float now = Time.time;

            // Backwards, so RemoveAt does not skip the next entry.
            for (int i = _moves.Count - 1; i >= 0; i--)
            {
                var move = _moves[i];
                if (move.Card == null)
                {
                    _moves.RemoveAt(i);
                    continue;
                }

                if (now < move.StartTime) continue;

                // The start pose is captured at the first frame at or past StartTime, not when
                // Raise was called.
                if (!move.Started)
                {
                    var transform = move.Card.transform;
                    move.FromPosition = transform.localPosition;
                    move.FromRotation = transform.localRotation;
                    move.FromScale = transform.localScale;
                    move.Started = true;
                }

                // StartTime 2.0, Duration 0.35 and now 2.175 give progress 0.5. A zero duration
                // goes straight to 1 and avoids dividing by zero.
                float progress = move.Duration <= 0f ? 1f : Mathf.Clamp01((now - move.StartTime) / move.Duration);
                // A move stays in the list after it arrives and is applied every frame, holding
                // the card at its target. Any drift is then added as an offset from that target
                // that grows with time; it does not build up frame by frame.
                Apply(move, progress);

                // Arrived: if a burn started the card's drift, it keeps climbing from this pose.
                if (progress >= 1f && move.DriftVelocity != Vector3.zero && now > move.DriftStart)
                    move.Card.transform.localPosition += move.DriftVelocity * (now - move.DriftStart);
            }

            // Backwards for RemoveAt. Each burn is removed before it runs, so it fires once.
            for (int i = _pendingBurns.Count - 1; i >= 0; i--)
            {
                var burn = _pendingBurns[i];
                if (now < burn.Time) continue;

                _pendingBurns.RemoveAt(i);
                BurnNow(burn.Card, burn.Speed, burn.RiseWhileBurning);
            }
        }

        static void Apply(CardMove move, float progress)
        {
            // A null or keyless curve means linear progress. The lerps are unclamped, so a curve
            // going past 1 overshoots the pose.
            float eased = move.Ease != null && move.Ease.length > 0 ? move.Ease.Evaluate(progress) : progress;
            var transform = move.Card.transform;
            transform.localPosition = Vector3.LerpUnclamped(move.FromPosition, move.ToPosition, eased);
            transform.localRotation = Quaternion.SlerpUnclamped(move.FromRotation, move.ToRotation, eased);
            transform.localScale = Vector3.LerpUnclamped(move.FromScale, move.ToScale, eased);
        }

        void BurnNow(Card card, float speed, float riseWhileBurning)
        {
            // A second burn of the same card does nothing.
            if (card == null || !_burnt.Add(card)) return;

            var move = _moves.Find(candidate => candidate.Card == card);
            // A card burnt before its raise has begun gets no drift.
            if (move != null && move.Started && riseWhileBurning > 0f)
            {
                // From (0,0,0) to (0,0,10) over 0.5 s is 20 units/s, and riseWhileBurning 0.2
                // gives 4 units/s. The 0.01 s floor keeps instant moves from dividing by zero.
                move.DriftVelocity = (move.ToPosition - move.FromPosition) / Mathf.Max(move.Duration, 0.01f) * riseWhileBurning;
                // The drift starts at the later of now and the raise's end, so it never bends the
                // raise itself.
                move.DriftStart = Mathf.Max(Time.time, move.StartTime + move.Duration);
            }

            if (GlobalManager.Instance != null && GlobalManager.CardManager != null)
            {
                GlobalManager.CardManager.DespawnCard(card.gameObject, speed);
            }
            else
            {
                Destroy(card.gameObject);
            }
        }

        //
        // Disabling the prefab ends the sequence. A strike still waiting is dropped and its pending count
        // released, with a warning. Cards entering the hand are handed back; every other card still held is
        // burnt rather than left floating. Then the sequence destroys itself.
        //
        void OnDisable()
        {
            // Leaving the queue lets the next sequence's queue state move on.
            Queue.Remove(this);

            if (_strike != null)
            {
                _strike = null;
                _pendingStrikes--;
                Debug.LogWarning($"PASSIVE ACTIVATION SEQUENCE : {name} ended before its strike; the strike is dropped.");
            }

            // Any card entering the hand is given back now and at once.
            foreach (var card in new List<Card>(_returning))
                ReturnToHand(card);

            // ReturnToHand has already run, so entering cards are skipped. Every other card still
            // held burns at speed 1.
            foreach (var card in AllCards())
            {
                if (_burnt.Contains(card) || _returning.Contains(card)) continue;

                _burnt.Add(card);
                if (GlobalManager.Instance != null && GlobalManager.CardManager != null)
                    GlobalManager.CardManager.DespawnCard(card.gameObject, 1f);
                else
                    Destroy(card.gameObject);
            }

            // The cards are gone or handed back, so later moves and burns are dropped.
            _moves.Clear();
            _pendingBurns.Clear();
            Destroy(gameObject);
        }

        /// <summary>
        /// A value type. Burns are replaced whole, never changed in place.
        /// </summary>
        struct PendingBurn
        {
            public Card Card;
            public float Speed;
            public float Time;
            public float RiseWhileBurning;
        }

        /// <summary>
        /// A class, not a struct: Update changes Started and the start pose through a local copy of
        /// the list entry, and a struct would lose those writes.
        /// </summary>
        class CardMove
        {
            public Card Card;
            public float StartTime;
            public float Duration;
            public AnimationCurve Ease;
            public bool Started;
            public Vector3 FromPosition;
            public Quaternion FromRotation;
            public Vector3 FromScale;
            public Vector3 ToPosition;
            public Quaternion ToRotation;
            public Vector3 ToScale;

            // Set once a burn fires: the move's own average velocity, scaled by the burn's rise factor.
            // DriftStart delays the drift until the raise itself has reached its end.
            public Vector3 DriftVelocity;
            public float DriftStart;
        }
    }
}
