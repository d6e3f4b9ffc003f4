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
            if (_nameText != null)
            {
                string entityName = GlobalManager.LocalizationManager != null
                    ? GlobalManager.LocalizationManager.GetLocalizedStringOrDefault(_entity.Name)
                    : _entity.Name;
                _nameText.SetText(_entity.IsBoss ? entityName + " (boss)" : entityName);
            }
            _levelText?.SetText("Lv " + _entity.GetLevel());
            _hpText?.SetText("HP " + _entity.UnitHP);
            _armorText?.SetText("Armor " + _entity.UnitArmor);
        }
    }
}
