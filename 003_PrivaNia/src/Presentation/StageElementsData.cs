/*
 * Asset holding one StageElements instance, so any code referencing the asset shares it.
 */
using UnityEngine;

namespace PrivaNia.Presentation
{
	[CreateAssetMenu(fileName = "Stage Elements Data", menuName = "ScriptableObjects/Inputs-Outputs/Specific/Stage Elements Data", order = 5)]
	public class StageElementsData : ScriptableObject
	{
        public StageElements data;
	}
}
