using System;

namespace PrivaNia.Achievements
{
    /// <summary>
    /// A named achievement, unlocked once all of its properties are active.
    /// </summary>
    public class Achievement
    {
        public string Name { get; }

        public bool Unlocked { get; set; }

        private readonly Property[] properties;

        public Achievement(string name, params Property[] properties)
        {
            Name = name;
            this.properties = properties;
        }

        internal bool DependsOn(Property property) => Array.IndexOf(properties, property) >= 0;

        internal bool AreAllPropertiesActive() => Array.TrueForAll(properties, property => property.IsActive());
    }
}
