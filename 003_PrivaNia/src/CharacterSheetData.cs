/*
 * Text fields of a character sheet, which are compared field by field and cleared together.
 */
using System;

namespace PrivaNia
{
    public class CharacterSheetData : IEquatable<CharacterSheetData>
    {
        public string name;
        public string age;
        public string likesDescription;
        public string dislikesDescription;
        public string otherFeaturesDescription;

        /// <summary>
        /// Compares all five strings by value with string ==, so separate sheets holding equal text
        /// count as equal, while a null string and an empty one count as different.
        /// </summary>
        public bool Equals(CharacterSheetData other) => name == other.name && age == other.age &&
                        likesDescription == other.likesDescription && dislikesDescription == other.dislikesDescription &&
                        otherFeaturesDescription == other.otherFeaturesDescription;

        public void Reset()
        {
            name = null;
            age = null;
            likesDescription = null;
            dislikesDescription = null;
            otherFeaturesDescription = null;
        }

        /// <summary>
        /// Only the name is required; the age and the descriptions may stay null or empty.
        /// </summary>
        public bool IsSufficientlyComplete() => !string.IsNullOrEmpty(name);
    }
}
