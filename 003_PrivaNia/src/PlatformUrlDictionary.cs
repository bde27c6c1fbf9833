/*
 * Inspector-serializable map from each RuntimePlatform to a URL string.
 */
using RotaryHeart.Lib.SerializableDictionary;
using System;
using UnityEngine;

namespace PrivaNia
{
    [Serializable]
    public class PlatformUrlDictionary : SerializableDictionaryBase<RuntimePlatform, string> { }
}
