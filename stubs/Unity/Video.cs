// Stand-in for UnityEngine.Video: a VideoPlayer that keeps its state and keeps time. Video is a
// device: nothing is decoded or shown. The url must name an existing file (a path or a file://
// URL), or Prepare and Play raise errorReceived once preparing is over (a tenth of a second of
// frame time, as a real player takes a moment to open a file). A prepared video lasts
// VideoPlayer.DefaultLength seconds of frame time; at its end loopPointReached is raised and the
// player stops.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.Video
{
    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        /// <summary>Set by the host: how many seconds every video lasts.</summary>
        public static float DefaultLength = 1f;

        /// <summary>How many seconds preparing a video takes.</summary>
        private const float PrepareSeconds = 0.1f;

        private static readonly List<VideoPlayer> players = new List<VideoPlayer>();

        [SerializeField] private string m_Url = "";
        [SerializeField] private bool m_PlayOnAwake = true;

        private bool preparing;
        private float preparedAt;
        private bool playWhenPrepared;

        public event EventHandler prepareCompleted;
        public event EventHandler loopPointReached;
        public event ErrorEventHandler errorReceived;

        static VideoPlayer()
        {
            Host.FrameStarting += Advance;
            Host.Resetting += () =>
            {
                players.Clear();
                DefaultLength = 1f;
            };
        }

        public string url
        {
            get => m_Url;
            set
            {
                if (m_Url == value) return;
                m_Url = value ?? "";
                Stop();
            }
        }

        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }

        /// <summary>Seconds into the video.</summary>
        public double time { get; set; }

        /// <summary>The video's length in seconds once prepared; 0 before.</summary>
        public double length => isPrepared ? DefaultLength : 0d;

        /// <summary>Starts preparing; prepareCompleted or errorReceived follows once preparing is over.</summary>
        public void Prepare()
        {
            if (isPrepared || preparing) return;
            preparing = true;
            preparedAt = Time.time + PrepareSeconds;
            if (!players.Contains(this)) players.Add(this);
        }

        /// <summary>Prepares first if needed, then plays from time.</summary>
        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Cannot Play a disabled VideoPlayer.");
                return;
            }
            if (isPrepared)
            {
                if (time >= length) time = 0d;
                isPlaying = true;
                return;
            }
            playWhenPrepared = true;
            Prepare();
        }

        /// <summary>Stops, goes back to the start and lets the prepared video go.</summary>
        public void Stop()
        {
            isPlaying = isPrepared = preparing = playWhenPrepared = false;
            time = 0d;
        }

        internal override void OnEnabled()
        {
            if (m_PlayOnAwake && !string.IsNullOrEmpty(m_Url)) Play();
        }

        internal override void OnSleep() => Stop();

        internal override void OnUnregister() => players.Remove(this);

        private bool UrlNamesFile()
        {
            if (string.IsNullOrEmpty(m_Url)) return false;
            try
            {
                var path = Uri.TryCreate(m_Url, UriKind.Absolute, out var uri) ? uri.IsFile ? uri.LocalPath : null : m_Url;
                return path != null && File.Exists(path);
            }
            catch (Exception) { return false; }
        }

        private static void Advance()
        {
            foreach (var player in players.ToArray())
            {
                if (player.IsDestroyed) { players.Remove(player); continue; }
                if (player.preparing)
                {
                    if (Time.time < player.preparedAt) continue;
                    player.preparing = false;
                    if (!player.UrlNamesFile())
                    {
                        player.playWhenPrepared = false;
                        player.errorReceived?.Invoke(player, $"VideoPlayer cannot play url : {player.m_Url}");
                        continue;
                    }
                    player.isPrepared = true;
                    player.prepareCompleted?.Invoke(player);
                    if (player.playWhenPrepared)
                    {
                        player.playWhenPrepared = false;
                        player.isPlaying = true;
                    }
                    continue;
                }
                if (!player.isPlaying) continue;
                player.time += Time.deltaTime;
                if (player.time < player.length) continue;
                player.isPlaying = false;
                player.time = player.length;
                player.loopPointReached?.Invoke(player);
            }
        }
    }
}
