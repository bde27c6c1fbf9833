// Stand-in for Unity's Addressable Asset System (UnityEngine.AddressableAssets). There are no
// bundles or catalogues: the host registers the asset that each key (an AssetReference's GUID)
// stands for, and a load finishes at the start of a later frame with that asset, or fails with an
// InvalidKeyException (logged, as Unity logs it) when no asset of the asked type is registered for
// the key. Host.Reset forgets the registrations and releases every load.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        private static readonly List<AssetLoad> loads = new List<AssetLoad>();
        private static readonly List<(AssetLoad load, Action call, int frame)> deferred = new List<(AssetLoad, Action, int)>();

        static Addressables()
        {
            Host.FrameStarting += Advance;
            Host.Resetting += () =>
            {
                assets.Clear();
                foreach (var load in loads) load.Released = true;
                loads.Clear();
                deferred.Clear();
            };
        }

        /// <summary>The host's part: the asset that loading this key (an AssetReference's GUID) gives.</summary>
        public static void RegisterAsset(string key, Object asset) => assets[key] = asset;

        /// <summary>The host's part: how many loads of this key are held (started and not released).</summary>
        public static int LoadCount(string key) => loads.Count(l => l.Key == key);

        internal static AssetLoad Load(string key, Type type)
        {
            var load = new AssetLoad(key ?? "", type);
            loads.Add(load);
            return load;
        }

        internal static void Release(AssetLoad load)
        {
            load.Released = true;
            loads.Remove(load);
        }

        internal static void Defer(AssetLoad load, Action call) => deferred.Add((load, call, Time.frameCount));

        private static void Advance()
        {
            foreach (var load in loads.ToArray())
            {
                if (load.IsDone || load.Released || load.StartFrame >= Time.frameCount) continue;
                if (assets.TryGetValue(load.Key, out var asset) && asset != null && load.Type.IsInstanceOfType(asset))
                    load.Finish(asset, null);
                else
                    load.Finish(null, new InvalidKeyException($"No asset of type {load.Type.Name} is registered for the key '{load.Key}'."));
            }
            foreach (var item in deferred.ToArray())
            {
                if (item.frame >= Time.frameCount) continue;
                deferred.Remove(item);
                if (!item.load.Released) AssetLoad.Call(item.call);
            }
        }
    }

    /// <summary>The failure of a load whose key has no asset of the asked type.</summary>
    public class InvalidKeyException : Exception
    {
        public InvalidKeyException(string message) : base(message) { }
    }
}
