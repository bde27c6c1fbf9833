/*
 * Asset holding one User instance in a public field, so code referencing the asset shares it.
 */
using UnityEngine;

namespace PrivaNia.Presentation
{
    [CreateAssetMenu(fileName = "UserData", menuName = "ScriptableObjects/Inputs-Outputs/Specific/User Data")]
    public class UserData : ScriptableObject
    {
        public User data;                                                 // Currently active user
    }
}
