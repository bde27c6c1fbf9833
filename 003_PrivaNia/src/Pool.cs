/*
 * Keeps a list of inactive instances of one prefab for reuse. Awake creates ten inactive ones.
 * Spawn reactivates and takes the first stored instance, or creates a new active one when the list
 * is empty. Recycle deactivates an instance and stores it again. Each created instance gets a
 * PoolObject that remembers this pool, so it can return itself.
 */
using System.Collections.Generic;

using UnityEngine;

namespace PrivaNia
{
    public class Pool : MonoBehaviour
    {
        [SerializeField] GameObject prefab = null;
        [SerializeField] Transform poolParent = null;

        int initialCount = 10;

        List<PoolObject> objects = new List<PoolObject>();

        void Awake()
        {
            for (int i = 0; i < initialCount; i++)
            {
                PoolObject o = Create();
                o.gameObject.SetActive(false);
                objects.Add(o);
            }
        }

        public PoolObject Create()
        {
            GameObject o = null;
            if (!poolParent )
                o = Instantiate(prefab);
            else
                o = Instantiate(prefab, poolParent);
            PoolObject po = o.AddComponent<PoolObject>();
            po.SetPool(this);
            return po;
        }

        public PoolObject Spawn()
        {
            PoolObject po = null;

            if (objects.Count > 0)
            {
                po = objects[0];
                // A stored entry becomes null if its game object was destroyed elsewhere; the dead
                // entry is dropped and a new instance created in its place.
                if (po != null)
                {
                    po.gameObject.SetActive(true);
                    objects.Remove(po);
                }
                else
                {
                    objects.RemoveAt(0);
                    po = Create();
                }
            }
            else
            {
                po = Create();
                po.gameObject.SetActive(true);
            }

            return po;
        }

        public void Recycle(PoolObject po)
        {
            // The Contains check keeps an instance from being stored twice, which would let Spawn
            // hand it to two callers.
            if (po != null && !objects.Contains(po))
            {
                po.gameObject.SetActive(false);
                objects.Add(po);
            }
        }

        public int GetCount()
        {
            return objects.Count;
        }
    }
}
