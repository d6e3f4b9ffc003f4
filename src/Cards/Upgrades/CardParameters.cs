using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Cards.Upgrades
{
    /// <summary>
    /// Marks an int field on a card's component (the card definition itself or
    /// any other component on it) as a number a card's upgrades may set.
    ///
    /// Name is the handle a card's upgrades name the number by;
    /// <see cref="CardParameters.VariableName"/> turns it into the localization
    /// variable a description states it by.  LabelKey is the
    /// localization key of its short line on a card that upgrades it.
    /// Minimum is the lowest value the number may be set to.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class CardParameterAttribute : Attribute
    {
        /// <summary>
        /// The minimum defaults to 0, so a parameter cannot be set below zero unless it declares
        /// otherwise.
        /// </summary>
        public CardParameterAttribute(string name, string labelKey, int minimum = 0)
        {
            Name = name;
            LabelKey = labelKey;
            Minimum = minimum;
        }

        public string Name { get; }
        public string LabelKey { get; }
        public int Minimum { get; }
    }

    /// <summary>
    /// Discovers the parameters a card's components declared with
    /// <see cref="CardParameterAttribute"/>.
    ///
    /// There is no common base for these components, so a card's parameters are
    /// found on its GameObject by reflection over the fields, once per component
    /// type, then read and written through that field.
    /// </summary>
    public static class CardParameters
    {
        public readonly struct Parameter
        {
            public Parameter(Component owner, FieldInfo field, CardParameterAttribute attribute)
            {
                Owner = owner;
                Field = field;
                Attribute = attribute;
            }

            public Component Owner { get; }
            public FieldInfo Field { get; }
            public CardParameterAttribute Attribute { get; }
            public string Name => Attribute.Name;
            public string LabelKey => Attribute.LabelKey;
            public int Minimum => Attribute.Minimum;

            public int Value
            {
                get => (int)Field.GetValue(Owner);
                // Only writes are clamped. Setting -2 on a parameter with minimum 1 stores 1, and
                // a value already below the minimum reads as it is.
                set => Field.SetValue(Owner, Mathf.Max(Attribute.Minimum, value));
            }
        }

        // Fields declared by a type and its base classes up to MonoBehaviour, the
        // base classes' fields first.
        private static readonly Dictionary<Type, List<(FieldInfo field, CardParameterAttribute attribute)>> Declarations = new();

        public static IReadOnlyList<(FieldInfo field, CardParameterAttribute attribute)> DeclaredBy(Type type)
        {
            if (type == null)
            {
                // A null type has no parameters.
                return Array.Empty<(FieldInfo, CardParameterAttribute)>();
            }

            if (Declarations.TryGetValue(type, out List<(FieldInfo field, CardParameterAttribute attribute)> cached))
            {
                return cached;
            }

            List<(FieldInfo field, CardParameterAttribute attribute)> declarations = new();
            List<Type> hierarchy = new();

            // The walk stops at MonoBehaviour. Inserting at 0 puts base classes first, so for C :
            // B : MonoBehaviour the order is B, then C.
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                hierarchy.Insert(0, t);
            }

            foreach (Type t in hierarchy)
            {
                // DeclaredOnly at each level means every field is read once, including the private
                // fields of base classes, which a single GetFields call on the derived type would
                // not return.
                foreach (FieldInfo field in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    CardParameterAttribute attribute = field.GetCustomAttribute<CardParameterAttribute>();

                    if (attribute == null)
                    {
                        continue;
                    }

                    // A non-int field would break the int cast in Parameter.Value, so it is
                    // dropped. Because the result is cached, the error logs once per type.
                    if (field.FieldType != typeof(int))
                    {
                        Debug.LogError("CARD_PARAMETERS : " + t.Name + "." + field.Name + " is declared as a card parameter but is not an int; ignored.");

                        continue;
                    }

                    declarations.Add((field, attribute));
                }
            }

            // The cached list itself is returned, so callers must treat it as read-only.
            Declarations[type] = declarations;

            return declarations;
        }

        public static List<Parameter> Of(Component component)
        {
            List<Parameter> parameters = new();

            if (component == null)
            {
                return parameters;
            }

            foreach ((FieldInfo field, CardParameterAttribute attribute) in DeclaredBy(component.GetType()))
            {
                parameters.Add(new Parameter(component, field, attribute));
            }

            return parameters;
        }

        // The playing card frame's parameters: its definition's, then any component
        // on the playing card itself.
        public static List<Parameter> OfCard(CardDefinition definition)
        {
            List<Parameter> parameters = new();

            if (definition == null)
            {
                return parameters;
            }

            // GetComponents also returns the definition, so it is skipped in the loop to keep its
            // parameters from being listed twice.
            parameters.AddRange(Of(definition));

            foreach (Component component in definition.GetComponents<Component>())
            {
                if (component != definition)
                {
                    parameters.AddRange(Of(component));
                }
            }

            return parameters;
        }

        public static bool TryFind(Component component, string name, out Parameter parameter)
        {
            foreach (Parameter candidate in Of(component))
            {
                // Names are compared exactly, including case. The first match wins, and only the
                // given component is searched.
                if (candidate.Name == name)
                {
                    parameter = candidate;

                    return true;
                }
            }

            parameter = default;

            return false;
        }

        // The localization variable name a parameter's value is read under:
        // "card_" followed by the parameter's name.
        public static string VariableName(string parameterName)
        {
            // A parameter named damage is read as card_damage.
            return "card_" + parameterName;
        }
    }
}
