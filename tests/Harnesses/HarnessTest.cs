using System;
using System.IO;
using UnityEngine;

namespace PrivaNia.Tests.Harnesses
{
    /// <summary>
    /// A test of one of the program's in-scene harnesses (003_PrivaNia/src/Tests), built with the
    /// blank objects its scene would give it and driven as a person in that scene would.
    /// </summary>
    public abstract class HarnessTest : AppTest
    {
        /// <summary>The harness, with what the set-up gives it and blank objects for the rest.</summary>
        protected static T Harness<T>(Action<T> setUp = null) where T : Component
            => Make<T>(typeof(T).Name, harness =>
            {
                setUp?.Invoke(harness);
                Host.Wire(harness);
            });

        protected static TField Get<TField>(object target, string field) => (TField)Host.Get(target, field);

        /// <summary>What the program wrote to the log while the action ran.</summary>
        protected static string Logged(Action action)
        {
            var log = new StringWriter();
            var console = Console.Out;
            Console.SetOut(log);
            try { action(); }
            finally { Console.SetOut(console); }
            return log.ToString();
        }
    }
}
