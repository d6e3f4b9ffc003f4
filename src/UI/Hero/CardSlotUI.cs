/*
 * Shows a card's illustration, localized name and cost. Only one of two cost bubbles is active,
 * depending on whether the card costs HP or action points. SetupByDefinition fills everything from
 * a CardDefinition and can be overridden.
 */
using Cards;
using Enums;
using Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Hero
{
    /// <summary>
    /// Basic display surface for a card used by a unit.
    /// </summary>
    public class CardSlotUI : MonoBehaviour
    {
        [SerializeField] protected Image _illustrationImage;
        [SerializeField] protected TMP_Text _nameText;
        [SerializeField] protected TMP_Text _apCostText;
        [SerializeField] protected GameObject _apCostBubble;
        [SerializeField] protected GameObject _hpCostBubble;

        /// <summary>
        /// Read by CardSlotUIHandler when the card is right-clicked.
        /// </summary>
        protected CardId _cardId;
        public CardId CardId => _cardId;

        /// <summary>
        /// Stored even when the text shows nothing for a cost of 0.
        /// </summary>
        protected int _pointCost;
        public int PointCost => _pointCost;
        protected bool _hpAsCost;
        // The sprite SetIllustrationTexture made last, destroyed when the next one replaces it.
        private Sprite _illustrationSprite;

        /// <summary>
        /// The cost is shown in exactly one of the two bubbles, chosen by UseHpAsCost.
        /// </summary>
        public virtual void SetupByDefinition(CardDefinition definition)
        {
            _cardId = definition.CardId;
            SetIllustrationTexture(definition.Illustration);
            SetName(definition.Title);
            SetPointCost(definition.ActionPointCost);

            if (definition.UseHpAsCost)
            {
                SetCostAsHp();
            }
            else
            {
                SetCostAsActionPoints();
            }
        }

        /// <summary>
        /// Exactly one of the two bubbles is active after this call, and _hpAsCost matches it.
        /// </summary>
        public void SetCostAsActionPoints()
        {
            _apCostBubble.gameObject.SetActive(true);
            _hpCostBubble.gameObject.SetActive(false);
            _hpAsCost = false;
        }

        public void SetCostAsHp()
        {
            _hpCostBubble.gameObject.SetActive(true);
            _apCostBubble.gameObject.SetActive(false);
            _hpAsCost = true;
        }

        public void SetIllustrationTexture(Texture2D illustrationTexture)
        {
            // Creates a new sprite over the whole texture on every call, with its pivot at the
            // centre, and destroys the one it made before.
            Destroy(_illustrationSprite);
            _illustrationImage.sprite = _illustrationSprite = Sprite.Create(
                illustrationTexture,
                new Rect(0, 0, illustrationTexture.width, illustrationTexture.height),
                new Vector2(0.5f, 0.5f)
            );
        }

        public void SetPointCost(int pointCost)
        {
            _pointCost = pointCost;

            // For example, a cost of 3 shows "3", while a cost of 0 or below shows empty text.
            if(_pointCost > 0)
            {
                _apCostText.SetText(pointCost.ToString());
            }
            else
            {
                _apCostText.SetText(string.Empty);
            }
        }

        public void SetName(string name)
        {
            // The title is looked up as a localization key, and the result is shown.
            _nameText.SetText(GlobalManager.LocalizationManager.GetLocalizedStringOrDefault(name));
        }
    }
}
