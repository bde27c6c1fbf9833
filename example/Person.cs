using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PrivaNia.Example
{
    /// <summary>
    /// What a person does on a screen: clicking its buttons and toggles and typing in its fields,
    /// named as the view names them, and waiting for the screen to answer.
    /// </summary>
    public static class Person
    {
        public static void Click(Component view, string button) => Click((Button)Host.Get(view, button));

        public static void Click(Button button) => button.OnPointerClick(new PointerEventData(EventSystem.current));

        public static void Toggle(Component view, string toggle) => ((Toggle)Host.Get(view, toggle)).OnPointerClick(new PointerEventData(EventSystem.current));

        /// <summary>Types the text into the field and leaves it.</summary>
        public static void Type(Component view, string field, string text)
        {
            var inputField = (TMP_InputField)Host.Get(view, field);
            inputField.text = text;
            inputField.onEndEdit.Invoke(inputField.text);
        }

        /// <summary>
        /// Runs frames until a view of that type is on screen (and initialized by the navigator, for
        /// a view with its own purpose); null if none comes.
        /// </summary>
        public static T WaitFor<T>(int maxFrames = 600) where T : MonoBehaviour
        {
            Host.RunUntil(() => Ready(UnityEngine.Object.FindObjectOfType<T>()), maxFrames);
            Host.Frame();
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        /// <summary>Runs frames until the condition holds, for at most ten seconds of the program's time.</summary>
        public static bool WaitUntil(Func<bool> condition) => Host.RunUntil(condition, 300);

        private static bool Ready(MonoBehaviour view)
            => view != null && (!(view is Presentation.ISpecificView) || Host.Get(view, "wasInitialized") is true);
    }
}
