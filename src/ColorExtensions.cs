/*
 * Returns a new Color with the same red, green and blue and the given alpha.
 */
using UnityEngine;

namespace LansaLix
{
    public static class ColorExtensions
    {
        public static Color SetAlpha(this Color color, float alpha)
        {
            return new Color(color.r, color.g, color.b, alpha);
        }
    }
}
