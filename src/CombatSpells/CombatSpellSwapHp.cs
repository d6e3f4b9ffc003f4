using Encounters;
using Managers;
using UnityEngine;

namespace CombatSpells
{
    /// <summary>
    /// Swaps the hero's HP with the foe's. A boss with more HP than the hero does not drop to the hero's HP,
    /// only to the midpoint of the two, rounded up. HP is set directly, so no damage or healing is dealt here.
    /// </summary>
    public class CombatSpellSwapHp : CombatSpell
    {
        public override bool CanBeCasted(EncounterControllerCombat combatController)
        {
            // Needs a living creature whose death is not already pending.
            return combatController != null
                && combatController.GameEntityCreature != null
                && combatController.IsAlive
                && !combatController.DeathPending;
        }

        public override void CastLogic(Cards.Card cardController, EncounterControllerCombat combatController)
        {
            Player.PlayerInstance player = GlobalManager.GameContext.PlayerInstance;
            GameEntities.GameEntityCreature foe = combatController.GameEntityCreature;

            // CastLogic checks again, since it can run without CanBeCasted having been asked.
            if (player == null || foe == null)
            {
                Debug.LogWarning("CombatSpellSwapHp : no player or no creature to swap with");
                return;
            }

            // Both values are read before either is set, so the player receives the foe's old HP.
            int playerHp = player.UnitHP;
            int foeHp = foe.UnitHP;

            int newFoeHp;
            // A hero at 10 HP against a boss at 25 leaves the boss at (10 + 25 + 1) / 2 = 18.
            if (foe.IsBoss && foeHp > playerHp)
            {
                // A boss with the higher HP only drops to the midpoint, rounded up.
                newFoeHp = (playerHp + foeHp + 1) / 2;
            }
            else
            {
                newFoeHp = playerHp;
            }

            SpawnEventPrefab(combatController);

            foe.SetUnitHP(newFoeHp);
            // The player always takes the foe's full old HP, even against a boss.
            player.SetUnitHP(foeHp);

            Debug.Log(
                $"CombatSpellSwapHp : player {playerHp} -> {player.UnitHP}, " +
                $"{foe.name}{(foe.IsBoss ? " (boss)" : string.Empty)} {foeHp} -> {foe.UnitHP}");
        }
    }
}
