/*
 * Marks a world position and the word WordPopupController may show there.
 */
using UnityEngine;

namespace PrivaNia.ImmersiveStage
{
    public class WordPopupPosition : MonoBehaviour
    {
        [SerializeField] private string word = null;
        public string GetWord()
        {
            return word;
        }
    }
}
