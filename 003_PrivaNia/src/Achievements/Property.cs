using System;

namespace PrivaNia.Achievements
{
    /// <summary>
    /// A named value that becomes active when it meets its condition, e.g. a word count greater
    /// than 15. Setting the value lets the achievement manager check the achievements it gates.
    /// </summary>
    public class Property
    {
        public string Name { get; }

        private readonly int initialValue;
        private readonly ActivationCondition activationCondition;
        private readonly int activationValue;
        private int value;

        internal event Action<Property> OnValueChanged;

        public Property(string name, int initialValue, ActivationCondition activationCondition, int activationValue)
        {
            Name = name;
            this.initialValue = initialValue;
            this.activationCondition = activationCondition;
            this.activationValue = activationValue;
            value = initialValue;
        }

        public int Value
        {
            get { return value; }
            set
            {
                this.value = value;
                OnValueChanged?.Invoke(this);
            }
        }

        public bool IsActive()
        {
            switch (activationCondition)
            {
                case ActivationCondition.ActiveIfEqualsTo:
                    return value == activationValue;
                case ActivationCondition.ActiveIfGreaterThan:
                    return value > activationValue;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Back to the initial value, without checking any achievement.
        /// </summary>
        internal void Reset()
        {
            value = initialValue;
        }
    }
}
