// Stand-in for UnityEngine.AddressableAssets.AssetReference: a serialized GUID that loads its asset
// through Addressables. It holds at most one load: loading again while one is held logs an error and
// gives an invalid handle, and ReleaseAsset lets the load go so that a later load starts anew, as in
// Unity.
using System;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    [Serializable]
    public class AssetReference
    {
        [SerializeField] private string m_AssetGUID = "";

        private AsyncOperationHandle m_Operation;

        public AssetReference() { }

        public AssetReference(string guid) => m_AssetGUID = guid;

        public virtual string AssetGUID => m_AssetGUID;

        public AsyncOperationHandle OperationHandle => m_Operation;

        public virtual bool IsValid() => m_Operation.IsValid();

        public virtual AsyncOperationHandle<TObject> LoadAssetAsync<TObject>()
        {
            if (m_Operation.IsValid())
            {
                Debug.LogError($"The AssetReference {m_AssetGUID} is already loading or loaded; use its OperationHandle, or release it first.");
                return default;
            }
            var load = Addressables.Load(m_AssetGUID, typeof(TObject));
            m_Operation = new AsyncOperationHandle(load);
            return new AsyncOperationHandle<TObject>(load);
        }

        public virtual void ReleaseAsset()
        {
            if (!m_Operation.IsValid())
            {
                Debug.LogWarning($"The AssetReference {m_AssetGUID} holds no load to release.");
                return;
            }
            Addressables.Release(m_Operation.Load);
            m_Operation = default;
        }
    }
}
