/*
 * Drives one dropdown-style settings row. The static _openList holds the single row whose list is
 * open. Toggle closes this list, or closes the other open one before building fresh choice buttons
 * from SettingsService. Choose stores the value, closes the list and refreshes the label. Buttons
 * are created on each open and destroyed on each close, so the choices are always read anew.
 */
using System.Collections.Generic;
using Managers;
using Settings;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI.SettingsPage
{
    /// <summary>
    /// One row of the settings page: shows the setting's current choice and, when opened, the list of its
    /// choices. Picking one stores and applies it. At most one list is open at a time.
    /// </summary>
    public class SettingChoiceList : MonoBehaviour
    {
        /// <summary>
        /// Shared by all rows, and cleared only by the row it points to, in Close.
        /// </summary>
        private static SettingChoiceList _openList;

        [SerializeField] private string _settingKey;

        [Tooltip("Shows the label of the current choice.")]
        [SerializeField] private TMP_Text _valueLabel;

        [Tooltip("Holds the choice buttons; shown only while the list is open.")]
        [SerializeField] private Transform _listRoot;

        [Tooltip("Template of one choice: a Button with a TMP_Text child.")]
        [SerializeField] private Button _choiceTemplate;

        /// <summary>
        /// Holds only the buttons made by the last Toggle, so Close destroys exactly those.
        /// </summary>
        private readonly List<Button> _choiceButtons = new List<Button>();

        /// <summary>True while a choice list is open.</summary>
        public static bool IsOpen => _openList != null;

        private void OnEnable()
        {
            RefreshValueLabel();
            _listRoot.gameObject.SetActive(false);
        }

        private void OnDisable()
        {
            // Closing on disable keeps a hidden row from staying recorded as the open list.
            Close();
        }

        /// <summary>Opens the list, or closes it when it is open.</summary>
        public void Toggle()
        {
            if (_openList == this)
            {
                Close();
                return;
            }

            // Closing the other row first enforces the rule of at most one open list.
            if (_openList != null)
            {
                _openList.Close();
            }

            foreach (SettingChoice choice in SettingsService.Choices(_settingKey))
            {
                Button button = Instantiate(_choiceTemplate, _listRoot);
                button.name = choice.Value;
                button.GetComponentInChildren<TMP_Text>(true).text = Label(choice);
                // Copied into a local so that each button's lambda holds its own choice.
                string value = choice.Value;
                button.onClick.AddListener(() => Choose(value));
                _choiceButtons.Add(button);
            }

            _listRoot.gameObject.SetActive(true);
            _openList = this;
        }

        private void Close()
        {
            foreach (Button button in _choiceButtons)
            {
                Destroy(button.gameObject);
            }

            _choiceButtons.Clear();
            _listRoot.gameObject.SetActive(false);

            // OnDisable calls Close on rows that are not open, so this check keeps them from
            // clearing another row's entry.
            if (_openList == this)
            {
                _openList = null;
            }
        }

        private void Choose(string value)
        {
            SettingsService.Set(_settingKey, value);
            Close();
            RefreshValueLabel();
        }

        private void RefreshValueLabel()
        {
            string current = SettingsService.Get(_settingKey);

            foreach (SettingChoice choice in SettingsService.Choices(_settingKey))
            {
                if (choice.Value == current)
                {
                    _valueLabel.text = Label(choice);
                    return;
                }
            }

            // Reached only when the stored value matches none of the listed choices; the raw value
            // is shown instead.
            _valueLabel.text = current;
        }

        private static string Label(SettingChoice choice)
        {
            // A choice without a label key shows its percent label, or its raw value when that is
            // null too.
            if (choice.LabelKey == null)
            {
                return choice.PercentLabel ?? choice.Value;
            }

            return GlobalManager.LocalizationManager.GetLocalizedStringOrDefault(choice.LabelKey);
        }
    }
}
