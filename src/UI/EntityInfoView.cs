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
            if (_entity == null)
            {
                return;
            }
            string entityName = GlobalManager.LocalizationManager != null
                ? GlobalManager.LocalizationManager.GetLocalizedStringOrDefault(_entity.Name)
                : _entity.Name;
            SetText(_nameText, _entity.IsBoss ? entityName + " (boss)" : entityName);
            SetText(_levelText, "Lv " + _entity.GetLevel());
            SetText(_hpText, "HP " + _entity.UnitHP);
            SetText(_armorText, "Armor " + _entity.UnitArmor);
        }

        private static void SetText(TMP_Text text, string value)
        {
            if (text != null)
            {
                text.SetText(value);
            }
        }
    }
}
