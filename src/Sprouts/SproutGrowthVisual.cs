using Encounters;
using Managers;
using TMPro;
using UnityEngine;

namespace Sprouts
{
    /// <summary>
    /// The growth of a sprout entity: one model per stage, a spent model, and a stage line.
    /// </summary>
    public class SproutGrowthVisual : MonoBehaviour
    {
        [SerializeField] private GameObject[] _stageObjects = new GameObject[0];
        [SerializeField] private GameObject _spentObject;
        [SerializeField] private TMP_Text _stageText;

        public void SetStage(int stage, int maxStage, bool animate, bool spent)
        {
            int shown = Mathf.Clamp(stage, 0, _stageObjects.Length - 1);
            for (int i = 0; i < _stageObjects.Length; i++)
            {
                _stageObjects[i].SetActive(!spent && i == shown);
            }
            _spentObject.SetActive(spent);
            _stageText.SetText(spent
                ? GlobalManager.LocalizationManager.GetLocalizedStringOrDefault(EncounterControllerSprout.SpentTextKey)
                : GlobalManager.LocalizationManager.GetLocalizedStringOrDefault(EncounterControllerSprout.StageTextKey)
                    .Replace("{current}", stage.ToString()).Replace("{max}", maxStage.ToString()));
        }

        /// <summary>
        /// The sprout acted at a round start.
        /// </summary>
        public void PlayActed(int stage, int maxStage)
        {
            Debug.Log("SPROUT : " + transform.parent.name + " acts at stage " + stage + "/" + maxStage);
            SetStage(stage, maxStage, true, false);
        }

        /// <summary>
        /// The sprout was harvested or withered.
        /// </summary>
        public void PlaySpent(int stage, int maxStage)
        {
            Debug.Log("SPROUT : " + transform.parent.name + " spent at stage " + stage + "/" + maxStage);
            SetStage(stage, maxStage, true, true);
        }
    }
}
