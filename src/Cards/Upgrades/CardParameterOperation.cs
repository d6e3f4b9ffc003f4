/*
 * Defines SET and ADD for card parameter changes, plus an interface that lists the card features
 * an object supports and enables one of them.
 */
using System.Collections.Generic;
using Enums;

namespace Cards.Upgrades
{
    public enum CardParameterOperation
    {
        SET, ADD
    }
    
    public interface ICardFeatureTarget
    {
        public IReadOnlyCollection<CardFeature> SupportedFeatures { get; }

        public void EnableFeature(CardFeature feature);
    }
}
