using System;
using System.Reflection;
using Enums;

namespace Cards.Upgrades
{
    /// <summary>
    /// Declares which card features a component is meant to support, on the component's
    /// own class : the attribute is the declaration, and <see cref="CardUpgradeResolver"/>
    /// reads it from here.
    ///
    /// Inherited : a derived component keeps the features its base one declares unless
    /// its own declaration says otherwise.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class SupportsCardFeatureAttribute : Attribute
    {
        public SupportsCardFeatureAttribute(params CardFeature[] features)
        {
            // An explicit null argument becomes an empty array, so Features is never null.
            Features = features ?? Array.Empty<CardFeature>();
        }

        public CardFeature[] Features { get; }

        /// <summary>
        /// The features a component class declares. A class without the attribute
        /// supports none.
        /// </summary>
        public static CardFeature[] Of(System.Type type)
        {
            if (type == null)
            {
                return Array.Empty<CardFeature>();
            }

            // With inherit on, a class without its own attribute gets the declaration of its
            // nearest base class.
            var attribute = (SupportsCardFeatureAttribute)Attribute.GetCustomAttribute(
                type, typeof(SupportsCardFeatureAttribute), inherit: true);
            // No attribute anywhere up the hierarchy means no features, and an empty array rather
            // than null.
            return attribute == null ? Array.Empty<CardFeature>() : attribute.Features;
        }
    }
}
