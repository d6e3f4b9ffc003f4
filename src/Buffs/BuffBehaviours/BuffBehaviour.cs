using System;
using System.Collections;
using Cards.Upgrades;
using Events;
using Managers;
using UnityEngine;
using Combat;

namespace Buffs.BuffBehaviours
{
    public struct BuffMessageEvent
    {
        private string _message;

        public string Message { get => _message; }

        public BuffMessageEvent(string message)
        {
            _message = message;
        }
    }

    public struct BuffTurnEvent
    {
        private int _currentTurn;
        private int _remainingTurns;

        public int CurrentTurn { get => _currentTurn; }
        public int RemainingTurns { get => _remainingTurns; }

        public BuffTurnEvent(int currentTurn, int remainingTurns)
        {
            _currentTurn = currentTurn;
            _remainingTurns = remainingTurns;
        }
    }

    /// <summary>
    /// Base for every status effect. Time is counted from _startTurn against the game's turn
    /// number, and subclasses override the virtual hooks below.
    /// </summary>
    public class BuffBehaviour : MonoBehaviour
    {
        [SerializeField] protected Enums.BuffPropertiesEnum _buffProperties;

        protected IBuffTarget _buffTarget;

        protected int _startTurn;
        protected int _duration;
        protected int _primaryAmount;
        protected string _dungeonUniqueTag;
        protected string _targetUniqueTag;
        protected int _features;
        protected BuffManager _buffManager;
        protected bool _expired;
        protected BuffBehaviour _sourcePrefab;
        protected Enums.CardId _sourceCardId;

        public event Action<BuffMessageEvent> MessageEvent;
        public event Action<BuffTurnEvent> TurnStartEvent;

        public Enums.BuffPropertiesEnum BuffProperties { get => _buffProperties; }
        public BuffManager BuffManager { get => _buffManager; }
        public IBuffTarget BuffTarget { get => _buffTarget; }

        /// <summary>Effect duration in turns; 0 or less means the buff never times out.</summary>
        public int Duration { get => _duration; }
        public int PrimaryAmount { get => _primaryAmount; }

        /// <summary>
        /// Turns the buff has been present for: 0 on the turn it was applied
        /// and 1 on the following one.
        /// </summary>
        public int CurrentInternalTurn => GlobalManager.GameContext.GameTurnNumber - _startTurn;

        /// <summary>
        /// Turns until expiry, 0 meaning the buff expires by the end of the current turn.
        /// </summary>
        public int RemainingTurns => Mathf.Clamp(_duration - CurrentInternalTurn, 0, _duration);

        /// <summary>Accessory counter shown with the buff. Defaults to the duration countdown.</summary>
        public virtual int TurnsLeftToShow => RemainingTurns;

        public string DungeonUniqueTag { get => _dungeonUniqueTag; }
        public string TargetUniqueTag { get => _targetUniqueTag; }
        public int Features { get => _features; }
        /// <summary>
        /// _features is a bit set with one bit per card feature, so a buff can carry several at
        /// once.
        /// </summary>
        public bool HasFeature(Enums.CardFeature feature) => (_features & BuffSetupData.FeatureBit(feature)) != 0;
        /// <summary>
        /// Only the dungeon tag makes a buff unique; a target tag alone does not.
        /// </summary>
        public bool IsUnique() => !string.IsNullOrEmpty(_dungeonUniqueTag);
        public BuffBehaviour SourcePrefab { get => _sourcePrefab; }

        public void SetSourcePrefab(BuffBehaviour sourcePrefab)
        {
            _sourcePrefab = sourcePrefab;
        }
        public int StartTurn { get => _startTurn; }
        public Enums.CardId SourceCardId { get => _sourceCardId; }

        public void SetSourceCardId(Enums.CardId sourceCardId)
        {
            _sourceCardId = sourceCardId;
        }

        /// <summary>
        /// Raised when the accessory value may have changed without a turn passing,
        /// for example when charges are added.
        /// </summary>
        public event Action BubbleValueChanged;

        protected void RaiseBubbleValueChanged() => BubbleValueChanged?.Invoke();

        /// <summary>
        /// The accessory counter to show, if this buff has one. By default it is the
        /// turns left until expiry, for buffs whose effect ticks down with time.
        /// </summary>
        public virtual bool TryGetBubbleValue(out int value)
        {
            value = TurnsLeftToShow;
            return _duration > 0; // a permanent buff has nothing to count down towards
        }

        /// <summary>
        /// The total and remaining amount for a counter indicator (segmented ring), if
        /// this buff has one. Defaults to the duration progress.
        /// </summary>
        public virtual bool TryGetCounter(out int total, out int remaining)
        {
            total = _duration;
            remaining = RemainingTurns;
            return _duration > 0; // a permanent buff has nothing to count down towards
        }

        /// <summary>
        /// Moves the application turn. Turn-driven effects measure time from the turn
        /// they were applied in.
        /// </summary>
        public void OverrideStartTurn(int startTurn)
        {
            _startTurn = startTurn;
        }

        /// <summary>
        /// Signals that the buff's remaining time changed without a turn start
        /// reaching its accessory.
        /// </summary>
        public void RefreshDurationVisual()
        {
            // Raises the same event as a turn start but skips OnTurnStart, so no per-turn effect
            // runs.
            TurnStartEvent?.Invoke(new BuffTurnEvent(GlobalManager.GameContext.GameTurnNumber, RemainingTurns));
            RaiseBubbleValueChanged();
        }

        /// <summary>
        /// Extends the buff's remaining time by the given number of turns, keeping
        /// its accessory in sync.
        /// </summary>
        /// <returns>False for buffs with no duration to count down, or ones already spent.</returns>
        public bool ExtendDuration(int turns)
        {
            // Permanent buffs stay permanent, spent ones are not revived, and zero or negative
            // extensions change nothing.
            if (turns <= 0 || _duration <= 0 || HasExpired())
                return false;

            // Example: duration 3 applied on turn 5 and extended by 2 now expires from turn 10
            // instead of turn 8.
            _duration += turns;
            RefreshDurationVisual();
            return true;
        }

        /// <summary>Charges currently held, for a charge indicator. 0 for buffs that
        /// don't accumulate any.</summary>
        public virtual int CaptureCharges() => 0;

        /// <summary>Notifies the buff of charges gained through a persistent
        /// accumulating indicator.</summary>
        public virtual void ApplyCharges(int charges)
        {
        }

        

        /// <summary>
        /// The start turn is the current game turn, so CurrentInternalTurn reads 0 until the next
        /// turn begins.
        /// </summary>
        public virtual void Initialize(IBuffTarget buffTarget, BuffSetupData setupData)
        {
            _buffTarget = buffTarget;
            _startTurn = GlobalManager.GameContext.GameTurnNumber;
            _duration = setupData.Duration;
            _primaryAmount = setupData.PrimaryAmount;
            _dungeonUniqueTag = setupData.DungeonUniqueTag;
            _targetUniqueTag = setupData.TargetUniqueTag;
            _features = setupData.Features;
        }

        public virtual void SetBuffManager(BuffManager buffManager)
        {
            _buffManager = buffManager;
        }

        /// <summary>
        /// Marks the buff spent at once so HasExpired is true during the delay. Unlike Expire, it
        /// does not run OnExpire here.
        /// </summary>
        public void ExpireMe()
        {
            _expired = true;
            StartCoroutine(RemoveBuffDelayed());
        }

        private IEnumerator RemoveBuffDelayed()
        {
            // WaitForSeconds uses scaled time. The manager is checked again because the buff may
            // have been removed during the wait.
            yield return new WaitForSeconds(1);
            if (_buffManager != null && _buffManager.HasBuff(this))
            {
                _buffManager.RemoveBuff(this);
            }
        }

        /// <summary>
        /// Runs OnExpire immediately but leaves removal from the manager to the caller.
        /// </summary>
        public void Expire()
        {
            _expired = true;
            OnExpire();
        }

        public bool HasExpired()
        {
            return _expired || ExpiredByTime();
        }

        /// <summary>
        /// Example: duration 3 applied on turn 5 is expired from turn 8. A duration of 0 or less
        /// never expires by time.
        /// </summary>
        protected bool ExpiredByTime()
        {
            return _duration > 0 && CurrentInternalTurn >= _duration;
        }

        // Called from outside, notify anyone who needs to know
        public void TurnStart()
        {
            // Listeners get the remaining turns before the buff's own turn effect runs.
            TurnStartEvent?.Invoke(new BuffTurnEvent(GlobalManager.GameContext.GameTurnNumber, RemainingTurns));
            OnTurnStart();
        }

        protected void EmitMessage(string message)
        {
            // Every message is logged as well as raised.
            Debug.Log("Buff Message: " + message);
            MessageEvent?.Invoke(new BuffMessageEvent(message));
        }

        /// <summary>
        /// Read through the base type; only buffs that override it block triggering.
        /// </summary>
        public virtual bool PreventsTrigger => false;

        // Override the following methods for specific buff behaviours.
        public virtual void OnApply()
        {
        }

        /// <summary>
        /// By default restoring repeats OnApply, one-time effects included. Override it when
        /// applying must not happen twice.
        /// </summary>
        public virtual void OnRestore()
        {
            OnApply();
        }

        public virtual void OnTurnStart()
        {
        }

        public virtual void OnDamageTaken(DamageDealtEvent eventData)
        {
        }

        public virtual void ProcessCounterAttackDamage(Damage damage)
        {
        }

        /// <summary>
        /// Rewrites the amount of damage dealt by another buff, e.g. Hex multiplying
        /// affliction damage.
        /// </summary>
        public virtual int ModifyBuffDamage(BuffBehaviour source, int amount)
        {
            return amount;
        }

        /// <summary>
        /// Property the target must already carry for this buff to apply, or 0 if it
        /// has no prerequisite.
        /// </summary>
        public virtual Enums.BuffPropertiesEnum RequiredCompanionProperties => 0;

        public virtual void OnExpire()
        {
        }
    }
}
