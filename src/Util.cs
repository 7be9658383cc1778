/*
 * Static helpers for vector conversion, angle math and randomness, all drawing from one shared
 * Random. Angles are radians, and several helpers are extension methods on XNA types, lists and
 * arrays.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace AAITD
{
    public static class Util
    {
        // Vector Stuff
        public static Vector3 ToVector3(this Vector2 v) { return new Vector3(v.X, v.Y, 0); }
        public static Vector2 ToVector2(this Vector3 v) { return new Vector2(v.X, v.Y); }
        /// <summary>
        /// Gives a unit vector: 0 yields (1,0), Pi/2 yields (0,1).
        /// </summary>
        public static Vector2 ConstructVector(float theta)
        {
            return new Vector2((float)Math.Cos(theta), (float)Math.Sin(theta));
        }

        public static Point Add(this Point x, Point y) { return new Point(x.X + y.X, x.Y + y.Y); }
        /// <summary>
        /// Inverse of ConstructVector for direction, via Atan2 in the range -Pi to Pi; (0,1) gives
        /// Pi/2.
        /// </summary>
        public static float Polar(this Vector2 v) { return (float)Math.Atan2(v.Y, v.X); }
        public static BoundingSphere Add(this BoundingSphere s, Vector2 rhs)
        {
            return new BoundingSphere(s.Center + rhs.ToVector3(), s.Radius);
        }

        public static Random Random = new Random();

        /// <summary>
        /// Each axis draws a sign, then a magnitude in [0, max), so points fill a square, not a
        /// circle.
        /// </summary>
        public static Vector2 RandomVector(float max)
        {
            float x = (Random.NextDouble() < .5 ? 1 : -1);
            float y = (Random.NextDouble() < .5 ? 1 : -1);
            return new Vector2(x * (float)Random.NextDouble() * max, y * (float)Random.NextDouble() * max);
        }

        public static void Add<T>(this List<T> list, List<T> src)
        {
            foreach (var element in src)
            {
                list.Add(element);
            }
        }

        /// <summary>
        /// Returns either 1 for +1 or -1 for -1
        /// </summary>
        public static float RandSign()
        {
            return (Random.NextDouble() < .5 ? 1 : -1);
        }

        /// <summary>
        /// Next(Length) yields 0 to Length-1; on an empty array the index throws.
        /// </summary>
        public static T Rand<T>(this T[] array)
        {
            return array[Random.Next(array.Length)];            
        }

        /// <summary>
        /// The radius is uniform in [0, r), so points bunch toward the pivot instead of spreading
        /// evenly over the disc.
        /// </summary>
        public static Vector2 RandomWithinPolarRange(Vector2 pivot, float r)
        {
            float theta = (float)Random.NextDouble() * MathHelper.Pi * 2;
            float radius = (float)Random.NextDouble() * r;
            return ConstructVector(theta) * radius + pivot;
        }

        public static Vector2 RandomUnitVector()
        {
            float theta = (float)Random.NextDouble() * MathHelper.Pi * 2;
            return ConstructVector(theta);
        }

    }
}
