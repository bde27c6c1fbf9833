/*
 * Asset holding one StoryText instance, shared by any code referencing the asset.
 */
using UnityEngine;

namespace PrivaNia.Presentation
{
	[CreateAssetMenu(fileName = "Story Text Data", menuName = "ScriptableObjects/Inputs-Outputs/Specific/Story Text Data", order = 7)]
	public class StoryTextData : ScriptableObject
	{
		public StoryText data;
	}
}
