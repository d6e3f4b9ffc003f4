/*
 * Displays a creature's name, level, HP and armor. SetEntity stores the creature and refreshes at
 * once, then Update re-reads all four values every frame. Refresh reads the creature without a
 * null check, so SetEntity has to run before the component's first Update.
 */
using GameEntities;
using Managers;
using TMPro;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// Shows a creature's name, level, HP and armor, kept current while it is shown.
    /// </summary>
    public class EntityInfoView : MonoBehaviour
    {
        [SerializeField] private TMP_Text _nameText;
        [SerializeField] private TMP_Text _levelText;
        [SerializeField] private TMP_Text _hpText;
        [SerializeField] private TMP_Text _armorText;

        private GameEntityCreature _entity;

        public void SetEntity(GameEntityCreature entity)
        {
            _entity = entity;
            Refresh();
        }

        private void Update()
        {
            Refresh();
        }

        private void Refresh()
        {
            // The creature's Name is passed to localization as a key; the default lookup result is
            // shown when there is no translation.
            _nameText.SetText(GlobalManager.LocalizationManager.GetLocalizedStringOrDefault(_entity.Name));
            _levelText.SetText("Lv " + _entity.GetLevel());
            _hpText.SetText("HP " + _entity.UnitHP);
            _armorText.SetText("Armor " + _entity.UnitArmor);
        }
    }
}
