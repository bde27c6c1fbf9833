/*
 * Inspector-serializable map from each BodyType to its list of head items.
 */
using RotaryHeart.Lib.SerializableDictionary;
using System;

namespace PrivaNia
{
    [Serializable]
    public class HumanoidHeadsDictionary : SerializableDictionaryBase<BodyType, CharacterHeadItemDataList> { }
}
