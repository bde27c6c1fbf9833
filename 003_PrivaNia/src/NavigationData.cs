/*
 * A scriptable asset that maps each ViewKind to its scene data. It also holds separate scene data
 * for the video, error and confirmation scenes. The non-generic dictionary subclass is the type
 * the serialized field uses.
 */
using System;
using RotaryHeart.Lib.SerializableDictionary;
using UnityEngine;

namespace PrivaNia
{
    [Serializable]
    public class ViewSceneDataDictionary : SerializableDictionaryBase<ViewKind, ViewSceneData>
    {
    }

    [CreateAssetMenu(fileName = "PrivaNia Navigation Data", menuName = "ScriptableObjects/Navigation/PrivaNia Navigation Data", order = 1)]
    public class PrivaNiaNavigationData : ScriptableObject
    {
        [Header("Main Scenes")]
        public ViewSceneDataDictionary viewScenesData = null;

        [Header("Generic Scenes")]
        public ViewSceneData videoSceneData;
        public ViewSceneData errorSceneData;
        public ViewSceneData confirmationSceneData;
    }
}
