/*
 * Inspector-serializable map from each BodyType to its list of body items.
 */
using RotaryHeart.Lib.SerializableDictionary;
using System;

namespace PrivaNia
{
    [Serializable]
    public class HumanoidBodiesDictionary : SerializableDictionaryBase<BodyType, CharacterBodyItemDataList> { }
}
