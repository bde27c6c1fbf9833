/*
 * A ScriptableObject asset carrying one Activity value, hidden from the Inspector, which any code
 * referencing the asset shares.
 */
using UnityEngine;
using PrivaNia.Communication.Model;

namespace PrivaNia.Presentation
{
    [CreateAssetMenu(fileName = "Activity Data", menuName = "ScriptableObjects/Inputs-Outputs/Specific/Activity Data", order = 8)]
    public class ActivityData : ScriptableObject
	{
		[HideInInspector]
        public Activity data;																// Currently enabled activity version
    }
}
