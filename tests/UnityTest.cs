using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PrivaNia.Tests
{
    /// <summary>
    /// Each test starts from an empty engine: no objects, scenes, time or registrations.
    /// </summary>
    public abstract class UnityTest : IDisposable
    {
        protected UnityTest() => Host.Reset();

        public virtual void Dispose() => Host.Reset();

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
