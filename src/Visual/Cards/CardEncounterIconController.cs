using Encounters;
using GameEntities;
using TMPro;
using UnityEngine;

namespace Visual.Cards
{
    /// <summary>
    /// The icon of an encounter drawn on a dungeon tile card, with the value the entity shows on it (a trap's damage).
    /// </summary>
    public class CardEncounterIconController : MonoBehaviour
    {
        [SerializeField] private TMP_Text _valueText;

        public void SetupByEncounterController(EncounterController encounterController)
        {
            GameEntity entity = encounterController.EncounterGameEntity;
            name = "Icon" + entity.name;
            bool shown = entity.TryGetCardIconValue(out int value);
            _valueText.gameObject.SetActive(shown);
            _valueText.SetText(value.ToString());
        }
    }
}
