using System;
using System.Collections.Generic;

namespace PrivaNia.Achievements
{
    /// <summary>
    /// Keeps the properties and the achievements they gate. When a property's value changes, every
    /// locked achievement that depends on it and whose properties are all active is unlocked, once,
    /// and OnAchievementUnlocked is raised with its name.
    /// </summary>
    public class AchievementManager
    {
        private readonly Dictionary<string, Property> properties = new Dictionary<string, Property>();
        private readonly List<Achievement> achievements = new List<Achievement>();

        public event Action<string> OnAchievementUnlocked;

        public void AddProperties(params Property[] newProperties)
        {
            foreach (var property in newProperties)
            {
                properties[property.Name] = property;
                property.OnValueChanged += CheckAchievements;
            }
        }

        public void AddAchievements(params Achievement[] newAchievements)
        {
            achievements.AddRange(newAchievements);
        }

        /// <summary>
        /// Null when no property has that name.
        /// </summary>
        public Property GetProperty(string name)
        {
            properties.TryGetValue(name, out var property);
            return property;
        }

        /// <summary>
        /// Null when no achievement has that name.
        /// </summary>
        public Achievement GetAchievement(string name)
        {
            return achievements.Find(achievement => achievement.Name == name);
        }

        public void ResetAchievements()
        {
            foreach (var achievement in achievements)
                achievement.Unlocked = false;
        }

        public void ResetProperties()
        {
            foreach (var property in properties.Values)
                property.Reset();
        }

        private void CheckAchievements(Property changedProperty)
        {
            foreach (var achievement in achievements.ToArray())
            {
                if (achievement.Unlocked || !achievement.DependsOn(changedProperty) || !achievement.AreAllPropertiesActive())
                    continue;

                achievement.Unlocked = true;
                OnAchievementUnlocked?.Invoke(achievement.Name);
            }
        }
    }
}
