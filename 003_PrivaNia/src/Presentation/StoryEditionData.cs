/*
 * Asset holding one StoryEdition instance, so code referencing the asset sees the same value.
 */
using UnityEngine;

namespace PrivaNia.Presentation
{
	[CreateAssetMenu(fileName = "Story Edition Data", menuName = "ScriptableObjects/Inputs-Outputs/Specific/Story Edition Data", order = 1)]
	public class StoryEditionData : ScriptableObject
	{
        public StoryEdition data;
	}
}
