using System.Globalization;
using System.Text;
using TMPro;

namespace PrivaNia.UI
{
    /// <summary>
    /// Keeps an input field to the characters its font can show: letters, digits, spaces,
    /// punctuation and common symbols. Emoji and control characters other than line breaks and
    /// tabs are removed as they are typed.
    /// </summary>
    public static class InputFieldLimitUtility
    {
        public static void LimitCharactersInInputField(TMP_InputField inputField)
        {
            inputField.onValueChanged.AddListener(text => RemoveUnsupportedCharacters(inputField, text));
            RemoveUnsupportedCharacters(inputField, inputField.text);
        }

        private static void RemoveUnsupportedCharacters(TMP_InputField inputField, string text)
        {
            if (string.IsNullOrEmpty(text)) return;

            var limited = new StringBuilder(text.Length);
            foreach (char character in text)
                if (IsSupported(character)) limited.Append(character);

            // Setting the text raises onValueChanged again, now with nothing left to remove.
            if (limited.Length != text.Length) inputField.text = limited.ToString();
        }

        private static bool IsSupported(char character)
        {
            if (character == '\n' || character == '\t') return true;
            if (char.IsSurrogate(character) || char.IsControl(character)) return false;

            UnicodeCategory category = char.GetUnicodeCategory(character);
            return category != UnicodeCategory.OtherSymbol && category != UnicodeCategory.PrivateUse
                && category != UnicodeCategory.Format && category != UnicodeCategory.OtherNotAssigned;
        }
    }
}
