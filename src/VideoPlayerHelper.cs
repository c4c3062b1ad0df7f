using System;
using UnityEngine;
using UnityEngine.Video;

namespace LansaLix
{
    /// <summary>
    /// Plays a screen's videos on its canvas, with an animation beside each; the canvas is hidden
    /// when one of the closing clips reaches its end.
    /// </summary>
    public sealed class VideoPlayerHelper
    {
        private VideoPlayer videoPlayer;
        private CanvasGroup canvasGroup;
        private VideoClip[] closingClips;

        public void Initialize(VideoPlayer setVideoPlayer, CanvasGroup setCanvasGroup, VideoClip[] setClosingClips)
        {
            videoPlayer = setVideoPlayer;
            canvasGroup = setCanvasGroup;
            closingClips = setClosingClips;
            videoPlayer.loopPointReached += OnVideoEnded;
        }

        public void PlayVideo(VideoClip clip, Animation animation, string animationName)
        {
            canvasGroup.gameObject.SetActive(true);
            videoPlayer.clip = clip;
            videoPlayer.Play();
            animation.Play(animationName);
        }

        private void OnVideoEnded(VideoPlayer source)
        {
            if (Array.IndexOf(closingClips, source.clip) >= 0)
            {
                canvasGroup.gameObject.SetActive(false);
            }
        }
    }
}
