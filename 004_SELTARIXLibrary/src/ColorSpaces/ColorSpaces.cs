/*
 * Euclidean distance between two colors' RGB channels; black to white gives about 441.67.
 */
using System;
using System.Drawing;

namespace SELTARIX.Library.ColorSpaces
{
    public static class ColorSpaces
    {
        public static double ColorDistance(Color a, Color b)
        {
            return Math.Sqrt(Math.Pow(a.R - b.R, 2) + Math.Pow(a.G - b.G, 2) + Math.Pow(a.B - b.B, 2));
        }
    }
}
