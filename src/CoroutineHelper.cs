using System;
using System.Collections;
using UnityEngine;

namespace LansaLix
{
    public static class CoroutineHelper
    {
        /// <summary>
        /// Waits the given seconds of game time, a frame at a time, reporting each frame how far
        /// through it is, from 0 to 1; the last report is 1.
        /// </summary>
        public static IEnumerator WaitForSeconds(float seconds, Action<float> onProgress = null)
        {
            float start = Time.time;
            while (Time.time - start < seconds)
            {
                onProgress?.Invoke((Time.time - start) / seconds);
                yield return null;
            }
            onProgress?.Invoke(1f);
        }
    }
}
