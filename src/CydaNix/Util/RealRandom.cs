/*
 * Puts one shared System.Random behind static methods that create it on first use, so callers can
 * draw ints, doubles and floats without keeping their own generator. GetNewRandomGen returns
 * separate generators instead, with an optional seed.
 */
using System;
using UnityEngine;

namespace CydaNix.Util
{
    public static class RealRandom
    {
        public static System.Random rnd;

        /// <summary>
        /// Replaces the shared generator, so any sequence already in progress starts over.
        /// </summary>
        public static void Initalize() {
            rnd = GetNewRandomGen();
        }

        public static int Next() {
            if(rnd == null) Initalize();
            return rnd.Next();
        }
        public static double NextDouble() {
            if(rnd == null) Initalize();
            return rnd.NextDouble();
        }

        public static int Next(int max) {
            if(rnd == null) Initalize();
            return rnd.Next(max);
        }

        /// <summary>
        /// Scales a draw in [0,1) by max, so max 5 and a draw of 0.4 return 2.
        /// </summary>
        public static float Next(float max)
        {
            if (rnd == null) Initalize();
            return (float)(rnd.NextDouble() * max);
        }

        public static int Next(int min, int max)
        {
            if (rnd == null) Initalize();
            return rnd.Next(min, max);
        }

        /// <summary>
        /// Maps a draw in [0,1) linearly onto the span from min toward max, so min 2, max 6 and a
        /// draw of 0.25 give 3.
        /// </summary>
        public static float Next(float min, float max)
        {
            if (rnd == null) Initalize();
            return (min) + (float)rnd.NextDouble() * (max - min);
        }

        public static System.Random GetNewRandomGen()
        {
            return new System.Random();
        }

        public static System.Random GetNewRandomGen(int seed)
        {
            return new System.Random(seed);
        }

    }
}
