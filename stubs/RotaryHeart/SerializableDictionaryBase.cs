// Stand-in for RotaryHeart's serializable dictionary (RotaryHeart.Lib.SerializableDictionary): a
// dictionary that Unity's inspector can edit. Here it is a plain Dictionary; a host fills it in
// code. The serialization stand-in does not copy its entries when an object is instantiated.
using System;
using System.Collections.Generic;

namespace RotaryHeart.Lib.SerializableDictionary
{
    [Serializable]
    public class SerializableDictionaryBase<TKey, TValue> : Dictionary<TKey, TValue> { }
}
