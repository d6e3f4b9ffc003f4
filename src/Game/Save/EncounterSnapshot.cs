using System;
using System.Collections.Generic;
using Enums;

namespace Game.Save
{
    /// <summary>
    /// One encounter of a tile. The base fields are filled by EncounterController's capture, the
    /// recharge and sprout fields by the kinds that have them (CaptureExtra).
    /// </summary>
    [Serializable]
    public class EncounterSnapshot
    {
        public string ControllerPrefabKey;
        public string EntityPrefabKey;
        public string SpawnerPath;
        public int Amount;
        public int TriggersUsed;
        public bool Terminated;
        public int UnitHP;
        public List<BuffSnapshot> Buffs = new List<BuffSnapshot>();

        public bool HasRecharge;
        public int RechargeReadyTurn;

        public bool HasSprout;
        public CardId SproutCardId;
        public int SproutPlantedTurn;
        public int SproutMaxStage;
        public int SproutSpentStage;
    }
}
