/*
 * Static math helpers: a planar distance between two Positions, and random values drawn from one
 * shared Random that is seeded once from the tick count, so every call advances the same sequence.
 */
using System;
using TGServer.Library;
using Microsoft.Xna.Framework;

namespace TGServer.Library.Utils {
    internal class GeneralFunctions {
        public GeneralFunctions () {

        }

        /// <summary>
        /// Euclidean distance; for (0,0) and (3,4) the squared differences are 9 and 16, giving 5.
        /// </summary>
        public static double Distance (Position mainObjectPosition, Position targetObjectPosition) {
            var xdif = Math.Pow (mainObjectPosition.XPosition - targetObjectPosition.XPosition, 2);
            var ydif = Math.Pow (mainObjectPosition.YPosition - targetObjectPosition.YPosition, 2);
            return Math.Sqrt (xdif + ydif);
        }

        private static Random rnd = new Random (Environment.TickCount);

        public static float GetRandomFloat () {
            return (float) rnd.NextDouble ();
        }
        public static float GetRandomFloat (float min, float max) {
            // Scales a draw in [0,1) into [min,max); with min 2, max 5 and a draw of 0.5 the
            // result is 3.5.
            return (float) rnd.NextDouble () * (max - min) + min;
        }
        public static int GetRandomInt (int min, int max) {
            return rnd.Next (min, max);
        }

        public static int GetRandomInt (int max) {
            return rnd.Next (max);
        }
        public static FVector2 GetRandomCircle()
        {
            // The cosine and sine of a uniform angle give a direction of length one.
            double angle = 2 * Math.PI * GetRandomFloat();
            return new FVector2((float)Math.Cos(angle), (float)Math.Sin(angle));
        }
    }
}
