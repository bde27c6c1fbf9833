/*
 * Builds FinalPhrases as the three fixed common phrases followed by the inspector's scenario
 * phrases. Awake builds it once, and SetPhrases can be called again to rebuild it.
 */
using PrivaNia.ImmersiveStage;
using PrivaNia.Presentation;
using System;
using UnityEngine;

namespace PrivaNia.ImmersiveStage 
{
    public class HelpPhrasesSetter : MonoBehaviour
    {
        private string[] commonPhrases = new string[3] {"Ese lugar guardaba un secreto entre sus...",
                                                        "En un lugar fantástico y misterioso...",
                                                        "Todos eran muy felices en..."};

        [SerializeField] private string[] scenarioPhrases;

        public string[] FinalPhrases { get; private set; }

        private void Awake()
        {
            SetPhrases();
        }

        public void SetPhrases()
        {
            FinalPhrases = new string[commonPhrases.Length + scenarioPhrases.Length];

            Array.Copy(commonPhrases, FinalPhrases, commonPhrases.Length);

            // Scenario phrases start right after the common ones. With two scenario phrases,
            // FinalPhrases has five entries and they sit at indexes 3 and 4.
            Array.Copy(scenarioPhrases, 0, FinalPhrases, commonPhrases.Length, scenarioPhrases.Length);
        }
    }
}
