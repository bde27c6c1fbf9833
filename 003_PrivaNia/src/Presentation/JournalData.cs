/*
 * Asset sharing two Inspector-hidden arrays, per-step flags and difficulty texts. Their sizes are
 * set wherever they are assigned.
 */
using UnityEngine;

namespace PrivaNia.Presentation
{
	[CreateAssetMenu(fileName = "Journal Data", menuName = "ScriptableObjects/Inputs-Outputs/Specific/Journal Data")]
	public class JournalData : ScriptableObject
	{
		
		[HideInInspector]
		public bool[] Steps;                                                    // Information collected in the verification screen
		[HideInInspector]
		public string[] DifficultyExperience;
	}
}
