/*
 * Holds the ranges an emitter samples from when it spawns particles: how many, in which direction,
 * how fast and how fast they spin. Every sample draws from one static Random shared by all
 * instances and seeded from the stopwatch timestamp.
 */
using Microsoft.Xna.Framework;
using System;

namespace AAITD.Particles
{
    public class EmitterSettings
    {
        public float EmitDirection;
        public float EmitVariationMin;
        public float EmitVariationMax;
        public float VelocityMax;
        public float VelocityMin;
        public int NumbParticlesMin;
        public int NumbParticlesMax;
        public float AngularVelocityMin;
        public float AngularVelocityMax;
        public float EmitTime;
        private static Random random = new Random((int) System.Diagnostics.Stopwatch.GetTimestamp());

        /// <summary>
        /// NextDouble is below 1 and the cast truncates, so the result runs from Min to Max minus
        /// one: Min 5 and Max 10 give 5 through 9.
        /// </summary>
        public int GetNumbParticles()
        {
            return NumbParticlesMin + (int)((NumbParticlesMax - NumbParticlesMin) * (random.NextDouble()));
        }

        /// <summary>
        /// The angle is EmitDirection plus an offset drawn from the variation range, and the vector
        /// built from it is scaled by a speed drawn from the velocity range.
        /// </summary>
        public Vector2 GetVelocity()
        {
            float emitDir = this.EmitDirection;
            float emitVaration = EmitVariationMin + (float)((EmitVariationMax - EmitVariationMin) * random.NextDouble());

            Vector2 vector = Util.ConstructVector(emitDir + emitVaration);
            float velocity = VelocityMin + (float)((VelocityMax - VelocityMin) * random.NextDouble());
            return vector * velocity;
        }

        public Vector2 GetVelocity(float speed)
        {
            float emitDir = this.EmitDirection;
            float emitVaration = EmitVariationMin + (float)((EmitVariationMax - EmitVariationMin) * random.NextDouble());

            Vector2 vector = Util.ConstructVector(emitDir + emitVaration);
            float velocity = VelocityMin + (float)((VelocityMax - VelocityMin) * random.NextDouble());

            return vector * velocity;
        }

        public float GetAngularVelocity()
        {
            return MathHelper.Lerp(AngularVelocityMin, AngularVelocityMax, (float)random.NextDouble());
        }

    }
}
