using System;
using System.Collections.Generic;
using UnityEngine;

namespace LansaLix
{
    public static class RadialDisplayHelper
    {
        /// <summary>
        /// Below this a stick counts as at rest.
        /// </summary>
        private const float StickDeadZone = 0.5f;

        /// <summary>
        /// The entry the stick points at, entries being spread evenly clockwise from the top; null
        /// while the stick rests. For example, with four entries, right picks the second.
        /// </summary>
        public static T GetSelectedLeftStickInput<T>(IList<T> entries, Vector2 stick) where T : class
        {
            if (entries.Count == 0 || stick.magnitude < StickDeadZone)
            {
                return null;
            }
            double angle = Math.Atan2(stick.x, stick.y);
            if (angle < 0)
            {
                angle += 2 * Math.PI;
            }
            double sector = 2 * Math.PI / entries.Count;
            return entries[(int)Math.Round(angle / sector) % entries.Count];
        }
    }
}
