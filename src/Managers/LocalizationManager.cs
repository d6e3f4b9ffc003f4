using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Events;
using UnityEngine;
using UnityEngine.Localization.Settings;

namespace Managers
{
    /// <summary>
    /// The scene's string table: every TextAsset under Resources/Localization, one <c>key = text</c> entry a
    /// line. Texts take <c>{name}</c> placeholders, filled from the bound global variables and the call's
    /// arguments. Raises OnLocalizationLoaded once the table and the localization system are ready.
    /// </summary>
    [DefaultExecutionOrder(-800)]
    public class LocalizationManager : MonoBehaviour
    {
        public const string TableFolder = "Localization";

        private const string Separator = " = ";

        private readonly Dictionary<string, string> _strings = new Dictionary<string, string>();

        private readonly Dictionary<string, string> _globalVariables = new Dictionary<string, string>();

        private void Awake()
        {
            LoadTable();
        }

        /// <summary>Runs after every Awake of the scene, so all of them have subscribed to the event.</summary>
        private IEnumerator Start()
        {
            var operation = LocalizationSettings.InitializationOperation;
            while (operation.IsValid() && !operation.IsDone)
            {
                yield return null;
            }

            Debug.Log($"LOCALIZATION : {_strings.Count} strings loaded.");
            GameEventDispatcher.InvokeOnLocalizationLoaded(new LocalizationLoadedEvent());
        }

        /// <summary>The text of the key, or the key itself when the table has no such string.</summary>
        public string GetLocalizedStringOrDefault(string key)
        {
            return Compose(key, null, null);
        }

        /// <summary>The text of the key with <c>{0}</c> replaced by the count.</summary>
        public string GetLocalizedStringOrDefault(string key, int count)
        {
            return Compose(key, null, null).Replace("{0}", count.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>The text of the key with <c>{argumentName}</c> replaced by the value and <c>{0}</c> by the count.</summary>
        public string GetLocalizedStringOrDefault(string key, string argumentName, object argumentValue, int count)
        {
            return Compose(key, argumentName, argumentValue).Replace("{0}", count.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>Binds a value every later lookup puts in place of <c>{name}</c>.</summary>
        public void SetGlobalVariable(string name, object value)
        {
            _globalVariables[name] = Format(value);
        }

        private string Compose(string key, string argumentName, object argumentValue)
        {
            if (string.IsNullOrEmpty(key) || !_strings.TryGetValue(key, out string text))
            {
                return key;
            }

            if (argumentName != null)
            {
                text = text.Replace("{" + argumentName + "}", Format(argumentValue));
            }

            foreach (KeyValuePair<string, string> variable in _globalVariables)
            {
                text = text.Replace("{" + variable.Key + "}", variable.Value);
            }

            return text;
        }

        private static string Format(object value)
        {
            return value is System.IFormattable formattable
                ? formattable.ToString(null, CultureInfo.InvariantCulture)
                : value?.ToString() ?? string.Empty;
        }

        private void LoadTable()
        {
            _strings.Clear();

            foreach (TextAsset table in Resources.LoadAll<TextAsset>(TableFolder))
            {
                foreach (string rawLine in table.text.Split('\n'))
                {
                    string line = rawLine.Trim();
                    int separator = line.IndexOf(Separator, System.StringComparison.Ordinal);
                    if (line.Length == 0 || line.StartsWith("#") || separator <= 0)
                    {
                        continue;
                    }

                    string key = line.Substring(0, separator).Trim();
                    string text = line.Substring(separator + Separator.Length).Replace("\\n", "\n");

                    if (!_strings.ContainsKey(key))
                    {
                        _strings.Add(key, text);
                    }
                }
            }
        }
    }
}
