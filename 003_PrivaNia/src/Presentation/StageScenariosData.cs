/*
 * Asset holding one StageScenarios instance, shared by any code referencing the asset.
 */
using UnityEngine;

namespace PrivaNia.Presentation
{
	[CreateAssetMenu(fileName = "Stage Scenarios Data", menuName = "ScriptableObjects/Inputs-Outputs/Specific/Stage Scenarios Data", order = 4)]
	public class StageScenariosData : ScriptableObject
	{
        public StageScenarios data;
	}
}
