/*
 * Creates one T with its parameterless constructor on the first read of Instance and returns that
 * same object on every later read.
 */
using UnityEngine;

namespace PrivaNia.Common
{
    public class Singleton<T> where T : class, new()
    {
        private static T instance;
        public static T Instance
        {
            get
            {
                if (instance == null) instance = new T();
                return instance;
            }
        }
    }
}
