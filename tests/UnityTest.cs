using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PrivaNia.Tests
{
    /// <summary>
    /// Each test starts from an empty engine (no objects, scenes, time or registrations) with its
    /// own persistent and data folders.
    /// </summary>
    public abstract class UnityTest : IDisposable
    {
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "PrivaNia Tests", Guid.NewGuid().ToString("N"));

        protected UnityTest()
        {
            Environment.SetEnvironmentVariable("PRIVANIA_PERSISTENT_DATA_PATH", Path.Combine(Folder, "Persistent"));
            Environment.SetEnvironmentVariable("PRIVANIA_DATA_PATH", Path.Combine(Folder, "Data"));
            Host.Reset();
            ForgetQuitting();
        }

        /// <summary>
        /// Every test is a new run of the program, but the process is the same: the singletons'
        /// note that an earlier run quit is cleared.
        /// </summary>
        private static void ForgetQuitting()
        {
            foreach (var type in typeof(Common.SingletonMonoBehaviour<>).Assembly.GetTypes())
            {
                var singleton = type.BaseType;
                if (type.IsAbstract || singleton == null || !singleton.IsGenericType || singleton.GetGenericTypeDefinition() != typeof(Common.SingletonMonoBehaviour<>)) continue;
                singleton.GetField("isApplicationQuitting", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
            }
        }

        public virtual void Dispose()
        {
            Host.Reset();
            if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
        }

        /// <summary>An object built as the engine loads one: fields set first, then it wakes.</summary>
        protected static T Make<T>(string name, Action<T> setUp = null) where T : Component
        {
            T component = null;
            Host.Build(() =>
            {
                component = new GameObject(name).AddComponent<T>();
                setUp?.Invoke(component);
            });
            return component;
        }
    }
}
