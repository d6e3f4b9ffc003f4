using Buffs;
using Combat;
using Enums;
using Game;
using Start.Data;
using UI;
using UI.Buffs;
using UnityEngine;
using UnityEngine.UI;
using Visual;
using Visual.DamageNumbers;

namespace Start.Scenes
{
    /// <summary>
    /// The combat's part of DungeonScene: the combat managers, the floating-number spawners, and on the run screen the
    /// combat panel (the creature's info, Engage and Retreat), the player's buff panel and the hand's raise line. Runs after RunScene (it
    /// builds on the run screen) and before GuildScene (it registers the player's cards).
    /// </summary>
    public static class CombatScene
    {
        public static void Build()
        {
            CombatCards.Register();

            GameObject managers = new GameObject("CombatManagers", typeof(CombatController), typeof(ChainDeathSequencer),
                typeof(BuffGlobalManager));
            CombatController combatController = managers.GetComponent<CombatController>();
            Managers.GlobalManager globalManager = FrontScene.GlobalManager;
            StandIn.Content.Set(globalManager, "_combatController", combatController);
            StandIn.Content.Set(globalManager, "_chainDeathSequencer", managers.GetComponent<ChainDeathSequencer>());
            StandIn.Content.Set(globalManager, "_buffGlobalManager", managers.GetComponent<BuffGlobalManager>());
            foreach (DamageNumberSpawnerId id in new[] { DamageNumberSpawnerId.HEALING_3D, DamageNumberSpawnerId.DAMAGE_3D,
                         DamageNumberSpawnerId.ACTION_POINTS_3D })
            {
                GameObject numbers = new GameObject("Numbers_" + id, typeof(DamageNumberSpawner));
                numbers.transform.SetParent(managers.transform, false);
                StandIn.Content.Set(numbers.GetComponent<DamageNumberSpawner>(), "_id", id);
                StandIn.Content.Set(numbers.GetComponent<DamageNumberSpawner>(), "_damageNumberPrefab", CombatContent.Number);
            }

            Transform player = globalManager.GetComponent<GameContext>().PlayerInstance.transform;
            // Where the passive activation sequence raises the cards it stages.
            player.parent.Find("Hand").gameObject.AddComponent<CardRaiseLine>();
            StandIn.Content.Set(combatController, "_combatPanel", BuildCombatPanel(player.parent, combatController));

            GameObject buffPanel = FrontContent.Node(player, "Buffs", typeof(BuffPanelController));
            StandIn.Content.Set(buffPanel.GetComponent<BuffPanelController>(), "_buffWidgetArea",
                FrontContent.Node(buffPanel.transform, "Area").GetComponent<RectTransform>());
        }

        /// <summary>
        /// "CombatPanel": the creature's name, level, HP and armor, and the Engage and Retreat buttons; hidden until a
        /// creature blocks the way.
        /// </summary>
        private static CombatPanelController BuildCombatPanel(Transform parent, CombatController combatController)
        {
            GameObject panel = FrontContent.Node(parent, "CombatPanel", typeof(CombatPanelController));
            GameObject info = FrontContent.Node(panel.transform, "Creature", typeof(EntityInfoView));
            EntityInfoView view = info.GetComponent<EntityInfoView>();
            StandIn.Content.Set(view, "_nameText", FrontContent.Text(info.transform, "Name", string.Empty));
            StandIn.Content.Set(view, "_levelText", FrontContent.Text(info.transform, "Level", string.Empty));
            StandIn.Content.Set(view, "_hpText", FrontContent.Text(info.transform, "HP", string.Empty));
            StandIn.Content.Set(view, "_armorText", FrontContent.Text(info.transform, "Armor", string.Empty));

            GameObject buttons = FrontContent.Node(panel.transform, "Buttons");
            Button engage = FrontContent.Button(buttons.transform, "Engage", "Engage");
            engage.onClick.AddPersistentListener(combatController, "Engage");
            Button retreat = FrontContent.Button(buttons.transform, "Retreat", "Retreat");
            retreat.onClick.AddPersistentListener(combatController, "Retreat");

            CombatPanelController controller = panel.GetComponent<CombatPanelController>();
            StandIn.Content.Set(controller, "_entityInfoView", view);
            StandIn.Content.Set(controller, "_offset", 2f);
            panel.SetActive(false);
            return controller;
        }
    }
}
