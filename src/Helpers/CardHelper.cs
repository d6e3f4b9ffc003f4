using System.Collections.Generic;
using Cards;
using DecksOfCards;
using UnityEngine;

namespace Helpers
{
    /// <summary>
    /// Small queries over cards and their place in the hand.
    /// </summary>
    public static class CardHelper
    {
        /// <summary>
        /// The cards with the highest printed cost, in the order given.
        /// </summary>
        public static List<Card> GetMostCostlyCards(List<Card> cards)
        {
            List<Card> result = new List<Card>();
            int highestCost = int.MinValue;
            foreach (Card card in cards)
            {
                if (card.PointCost > highestCost)
                {
                    highestCost = card.PointCost;
                    result.Clear();
                }
                if (card.PointCost == highestCost)
                {
                    result.Add(card);
                }
            }
            return result;
        }

        /// <summary>The local position the hand's layout holds the card at, when it has one.</summary>
        public static bool TryGetCardReadyPosition(GameObject cardObject, out Vector3 position)
        {
            bool found = cardObject.TryGetComponent(out CardReadyPosition readyPosition);
            position = found ? readyPosition.ReadyPosition : Vector3.zero;
            return found;
        }

        /// <summary>The local rotation the hand's layout holds the card at, when it has one.</summary>
        public static bool TryGetCardReadyRotation(GameObject cardObject, out Quaternion rotation)
        {
            bool found = cardObject.TryGetComponent(out CardReadyPosition readyPosition);
            rotation = found ? readyPosition.ReadyRotation : Quaternion.identity;
            return found;
        }
    }
}
