using System;
using System.Collections.Generic;
using Buffs;
using Buffs.BuffBehaviours;
using Combat;
using Enums;
using Events;
using Player;
using UnityEngine;

namespace Buffs
{
    // Adapter that lets a BuffManager drive the in-dungeon Player. The four buff hooks that
    // reached for the Player (heal, exploration block, damage, attack getter) now go through
    // this adapter, and the player defeat check now rides on PlayerDefeatEvent instead of a
    // direct instance call — so PlayerInstance carries no buff/target knowledge.
    public class PlayerBuffTargetAdapter : MonoBehaviour, IBuffTarget
    {
        private PlayerInstance _playerInstance;

        public event Action OnDefeated;

        public GameObject GetGameObject()
        {
            return _playerInstance.gameObject;
        }

        private void Awake()
        {
            _playerInstance = GetComponent<PlayerInstance>();
            GameEventDispatcher.OnPlayerDefeat += OnPlayerDefeat;
        }

        private void OnDestroy()
        {
            GameEventDispatcher.OnPlayerDefeat -= OnPlayerDefeat;
        }

        /// <summary>
        /// Every PlayerDefeatEvent raises OnDefeated, with no check of which player it names.
        /// </summary>
        private void OnPlayerDefeat(PlayerDefeatEvent eventData)
        {
            OnDefeated?.Invoke();
        }

        public void InvokeOnBuffUpdated(System.Collections.Generic.List<BuffBehaviour> buffList)
        {
            // The player's bubbles are refreshed through a dispatcher event carrying the list, not
            // through a bubble bar on this object.
            GameEventDispatcher.InvokeOnPlayerBuffUpdated(new PlayerBuffUpdatedEvent(buffList));
        }

        public void SetBlockExploration(bool blocked)
        {
            // Player buffs do not block exploration — kept for interface parity with the
            // encounter adapters.
        }

        public void ResetBlockExploration()
        {
            // See SetBlockExploration.
        }

        public void Heal(int amount)
        {
            HealingLogic.HealUnit(_playerInstance, amount);
        }

        public void Damage(BuffBehaviours.BuffBehaviour source, DamageTypeEnum type, int amount)
        {
            BuffManager buffManager;
            // Scaled by the player's other buffs when a BuffManager sits on the same object.
            if (TryGetComponent(out buffManager)) amount = buffManager.ScaleBuffDamage(source, amount);
            CombatLogic.InflictsDamage(new Damage(type, amount, DamageEventSourceEnum.BUFF), _playerInstance);
        }

        public int GetHealthValue()
        {
            return _playerInstance.UnitHP;
        }

        public int GetAttackValue()
        {
            return _playerInstance.UnitAttack;
        }

        public void ModifyAttackValue(int newAttack)
        {
            // A new attack value is written as the WEAPONS resource.
            _playerInstance.SetResources(ResourceTypeEnum.WEAPONS, newAttack);
        }
    }
}
