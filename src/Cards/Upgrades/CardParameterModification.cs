using System;
using UnityEngine;

namespace Cards.Upgrades
{
    // One change a card upgrade level makes to a number its components declared
    // with CardParameterAttribute -- a damage, a shot count, a stun's length, a
    // tile's draw count.
    //
    // Target is the component that declared the number (it may be the card
    // definition itself) and Parameter is the handle its attribute gave it.
    [Serializable]
    public class CardParameterModification
    {
        public Component Target;
        public string Parameter;
        /// <summary>
        /// A new modification adds to the value unless it is set otherwise.
        /// </summary>
        public CardParameterOperation Operation = CardParameterOperation.ADD;
        public int Value;

        public CardParameterModification()
        {
        }

        public CardParameterModification(Component target, string parameter, CardParameterOperation operation, int value)
        {
            Target = target;
            Parameter = parameter;
            Operation = operation;
            Value = value;
        }

        public override string ToString()
        {
            // Unity's equality treats an unassigned or destroyed target as null.
            string targetName = Target != null ? Target.GetType().Name : "<no target>";

            // ADD prints a signed change, such as Foo.damage +3 or Foo.damage -2. Any other
            // operation prints Foo.damage = 3.
            return Operation == CardParameterOperation.ADD
                ? $"{targetName}.{Parameter} {(Value >= 0 ? "+" : "")}{Value}"
                : $"{targetName}.{Parameter} = {Value}";
        }
    }

    [Serializable]
    public class CardFeatureActivation
    {
        public Component Target;
        public Enums.CardFeature Feature;

        public CardFeatureActivation()
        {
        }

        public CardFeatureActivation(Component target, Enums.CardFeature feature)
        {
            Target = target;
            Feature = feature;
        }

        public override string ToString()
        {
            return $"{(Target != null ? Target.GetType().Name : "<no target>")}: {Feature}";
        }
    }
}
