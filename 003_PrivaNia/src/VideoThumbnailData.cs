/*
 * A scriptable asset that pairs a title and thumbnail sprite with the video data they stand for.
 */
using PrivaNia.Presentation;
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(fileName = "Video Thumbnail Data", menuName = "ScriptableObjects/Video Thumbnail Data")]
    public class VideoThumbnailData : ScriptableObject
    {
        public string title;
        public Sprite thumbnail;
        public VideoData videoData;
    }
}
