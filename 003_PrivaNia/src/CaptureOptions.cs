using System;
using UnityEngine;

namespace PrivaNia
{
    /// <summary>
    /// Padding added around a captured area, in pixels, and the pivot of the captured sprite.
    /// </summary>
    [Serializable]
    public struct CaptureOptions
    {
        public float paddingLeft;
        public float paddingRight;
        public float paddingTop;
        public float paddingBottom;
        public Vector2 pivot;
    }
}
