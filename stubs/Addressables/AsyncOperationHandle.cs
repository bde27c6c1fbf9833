// Stand-in for the Addressables operation handles (UnityEngine.ResourceManagement.AsyncOperations).
// A handle is a small value pointing at one load; it is valid until the load is released. Using an
// invalid handle throws, as in Unity. Completed callbacks always run at the start of a frame: when
// the load finishes on a later frame, or, when it had already finished, at the start of the next.
using System;
using System.Collections.Generic;
using UnityEngine.AddressableAssets;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    /// <summary>One load of an addressable asset: what a handle points at.</summary>
    internal sealed class AssetLoad
    {
        public readonly string Key;
        public readonly Type Type;
        public readonly int StartFrame;
        public bool IsDone;
        public bool Released;
        public AsyncOperationStatus Status;
        public object Result;
        private readonly List<(Delegate key, Action call)> completed = new List<(Delegate, Action)>();

        public AssetLoad(string key, Type type)
        {
            Key = key;
            Type = type;
            StartFrame = Time.frameCount;
        }

        public void AddCompleted(Delegate key, Action call)
        {
            if (IsDone) Addressables.Defer(this, call);
            else completed.Add((key, call));
        }

        public void RemoveCompleted(Delegate key)
        {
            int index = completed.FindIndex(c => c.key.Equals(key));
            if (index >= 0) completed.RemoveAt(index);
        }

        public void Finish(object asset, Exception exception)
        {
            IsDone = true;
            Result = asset;
            Status = exception == null ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
            if (exception != null) Debug.LogException(exception);
            var calls = completed.ToArray();
            completed.Clear();
            foreach (var (_, call) in calls) Call(call);
        }

        public static void Call(Action call)
        {
            try { call(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    public struct AsyncOperationHandle
    {
        internal readonly AssetLoad Load;

        internal AsyncOperationHandle(AssetLoad load) => Load = load;

        internal AssetLoad Valid => IsValid() ? Load : throw new Exception("The operation handle is not valid: it was never started or it was released.");

        public bool IsValid() => Load != null && !Load.Released;

        public bool IsDone => Valid.IsDone;

        public AsyncOperationStatus Status => Valid.Status;

        public object Result => Valid.Result;

        public event Action<AsyncOperationHandle> Completed
        {
            add
            {
                var self = this;
                Valid.AddCompleted(value, () => value(self));
            }
            remove => Valid.RemoveCompleted(value);
        }
    }

    /// <summary>The plain handle of the same load, with its result typed.</summary>
    public struct AsyncOperationHandle<TObject>
    {
        private readonly AsyncOperationHandle handle;

        internal AsyncOperationHandle(AssetLoad load) => handle = new AsyncOperationHandle(load);

        public AsyncOperationStatus Status => handle.Status;

        public TObject Result => handle.Result is TObject result ? result : default;

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add
            {
                var self = this;
                handle.Valid.AddCompleted(value, () => value(self));
            }
            remove => handle.Valid.RemoveCompleted(value);
        }
    }
}
