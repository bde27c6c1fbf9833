/*
 * Asset holding one StoryCharacters instance, shared by any code referencing the asset.
 */
using UnityEngine;

namespace PrivaNia.Presentation
{
	[CreateAssetMenu(fileName = "Story Characters Data", menuName = "ScriptableObjects/Inputs-Outputs/Specific/Story Characters Data", order = 3)]
	public class StoryCharactersData : ScriptableObject
	{
        public StoryCharacters data;
	}
}
