/*
 * Remembers the Pool that created this instance, so Recycle can return it there.
 */
using UnityEngine;

namespace PrivaNia
{
    public class PoolObject : MonoBehaviour
    {
        Pool pool = null;

        public void SetPool(Pool pool)
        {
            this.pool = pool;
        }

        public void Recycle()
        {
            pool.Recycle(this);
        }
    }
}
