/*
 * A 2×2 float matrix for 2D rotation and scaling, stored in a four-element array. It provides
 * matrix–matrix and matrix–vector products, so rotations and scales from the factory methods can
 * be combined with * and then applied to a Vector2.
 */
using System;
using Microsoft.Xna.Framework;

namespace AAITD.Physics
{
    public class Matrix2
    {
        /// <summary>
        /// The array is column-major: index 0 is M11, 1 is M21, 2 is M12 and 3 is M22.
        /// </summary>
        float[] values;

        public Matrix2()
        {
            this.values = new float[4];
        }

        /// <summary>
        /// Arguments fill that column-major order, so new Matrix2(a, b, c, d) has first column (a,
        /// b). Fewer than four arguments leave the rest zero, and extras are ignored.
        /// </summary>
        public Matrix2(params float[] floats)
        {
            this.values = new float[4];
            for (int i = 0; i < floats.Length && i < 4; i++)
            {
                this.values[i] = floats[i];
            }
        }

        public float M11
        {
            get
            {
                return this.values[0];
            }
            set
            {
                this.values[0] = value;
            }
        }
        public float M21
        {
            get
            {
                return this.values[1];
            }
            set
            {
                this.values[1] = value;
            }
        }
        public float M12
        {
            get
            {
                return this.values[2];
            }
            set
            {
                this.values[2] = value;
            }
        }
        public float M22
        {
            get
            {
                return this.values[3];
            }
            set
            {
                this.values[3] = value;
            }
        }

        /// <summary>
        /// This is the standard product in the same layout, so (lhs * rhs) * v equals lhs * (rhs *
        /// v), and rhs acts on the vector first.
        /// </summary>
        public static Matrix2 operator *(Matrix2 lhs, Matrix2 rhs)
        {
            Matrix2 result = new Matrix2();
            result.values[0] = lhs.values[0] * rhs.values[0] + lhs.values[2] * rhs.values[1];
            result.values[1] = lhs.values[1] * rhs.values[0] + lhs.values[3] * rhs.values[1];
            result.values[2] = lhs.values[0] * rhs.values[2] + lhs.values[2] * rhs.values[3];
            result.values[3] = lhs.values[1] * rhs.values[2] + lhs.values[3] * rhs.values[3];
            return result;
        }

        /// <summary>
        /// CreateRotation(theta) times (1,0) gives (cos, sin), turning the vector by theta.
        /// </summary>
        public static Vector2 operator *(Matrix2 lhs, Vector2 rhs)
        {
            Vector2 result;
            result.X = lhs.M11 * rhs.X + lhs.M12 * rhs.Y;
            result.Y = lhs.M21 * rhs.X + lhs.M22 * rhs.Y;
            return result;
        }

        /// <summary>
        /// The rotation is counter-clockwise for X right and Y up. With a screen's Y pointing down,
        /// it turns clockwise on screen.
        /// </summary>
        public static Matrix2 CreateRotation(float theta)
        {
            Matrix2 result = new Matrix2();
            result.values[0] = (float)Math.Cos(theta);
            result.values[1] = (float)Math.Sin(theta);
            result.values[2] = -(float)Math.Sin(theta);
            result.values[3] = (float)Math.Cos(theta);
            return result;
        }

        public static Matrix2 CreateScale(Vector2 scale)
        {
            return new Matrix2()
            {
                M11 = scale.X,
                M12 = 0,
                M21 = 0,
                M22 = scale.Y
            };
        }
    }

    
}
