/*
 * Asset holding one StoryNameEdition instance, so code referencing the asset sees the same value.
 */
using UnityEngine;

namespace PrivaNia.Presentation
{
	[CreateAssetMenu(fileName = "Story Name Edition Data", menuName = "ScriptableObjects/Inputs-Outputs/Specific/Story Edition Name Data", order = 2)]
	public class StoryNameEditionData : ScriptableObject
	{
        public StoryNameEdition data;
	}
}
