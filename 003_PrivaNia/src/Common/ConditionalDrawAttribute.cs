using System;
using UnityEngine;

namespace PrivaNia.Common
{
    /// <summary>
    /// Holds what the editor drawer needs to decide whether a field is shown: which member to
    /// compare, how, and against what values.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Field | System.AttributeTargets.Property, AllowMultiple = true)]
    /// <summary>
    /// This attribute is used to show or hide  variable fields in the Unity Editor
    /// depending on certain conditions.
    /// </summary>
    public class ConditionalDrawAttribute : PropertyAttribute
    {
        public string ComparedPropertyName { get; private set; }

        public object[] ComparedValues { get; private set; }

        public ComparisonType ComparisonType { get; private set; }

        public DisablingType DisablingType { get; private set; }

        /// <summary>
        /// comparedValues is a params array, so any number of values can be passed after the
        /// disabling type.
        /// </summary>
        public ConditionalDrawAttribute(string comparedPropertyName, ComparisonType comparisonType,
            DisablingType disablingType = DisablingType.DontDraw, params object[] comparedValues)
        {
            ComparedPropertyName = comparedPropertyName;
            ComparedValues = comparedValues;
            ComparisonType = comparisonType;
            DisablingType = disablingType;
        }
    }
}
