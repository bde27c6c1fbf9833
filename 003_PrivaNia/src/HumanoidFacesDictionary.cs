/*
 * Inspector-serializable map from each BodyType to its list of face items.
 */
using RotaryHeart.Lib.SerializableDictionary;
using System;

namespace PrivaNia
{
    [Serializable]
    public class HumanoidFacesDictionary : SerializableDictionaryBase<BodyType, CharacterFaceItemDataList> { }
}
