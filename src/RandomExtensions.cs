/*
 * Draws a uniform fixed-point value of at least 0 and below 1 from a System.Random.
 */
using FixedPointy;
using System;

public static class RandomExtensions
{
    public static Fix NextFix(this Random rng) => (Fix)rng.Next(0, Fix.MaxInteger) / (Fix)Fix.MaxInteger;
}
