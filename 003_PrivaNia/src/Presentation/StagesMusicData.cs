/*
 * Asset holding one StagesMusic instance, shared by any code that references the asset.
 */
using UnityEngine;

namespace PrivaNia.Presentation
{
	[CreateAssetMenu(fileName = "Stages Music Data", menuName = "ScriptableObjects/Inputs-Outputs/Specific/Stages Music Data", order = 6)]
	public class StagesMusicData : ScriptableObject
	{
        public StagesMusic data;
	}
}
