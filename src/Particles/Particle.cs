/*
 * Holds one particle's motion, colour, size and lifetime, plus a static pool that particles are
 * taken from and given back to. Emitters take a pooled instance and copy a template into it with
 * Prototype. ParticleSystem advances it each step and returns it to the pool once ElapsedLife
 * reaches MaxLife.
 */
using Microsoft.Xna.Framework;
using System;

namespace AAITD.Particles
{
    public class Particle : ICloneable
    {
        public Vector2 Position;
        public Vector2 Velocity;
        public Color Color;
        public float Scale;
        public float Rotation;
        public float AngularVelocity;
        public ParticleSystem ParticleSystem;
        public int AnimationFrame;
        /// <summary>
        /// Counted in Update calls, not time: ParticleSystem.Update adds one per call.
        /// </summary>
        public int ElapsedLife;
        public int MaxLife;
        public int DataIndex;
        private const int NUMB_POOLED_PARTICLES = 1000;
        public float LifeFactor
        {
            get
            {
                // Fraction of life used, from 0 at spawn to 1 at death; with MaxLife 0 the float
                // division yields NaN or infinity.
                return (float)ElapsedLife / MaxLife;
            }
        }

        public Particle()
        {

        }
        
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Resets ElapsedLife and detaches the particle from any system, so a reused pooled
        /// instance starts fresh; DataIndex is not copied.
        /// </summary>
        public void Prototype(Particle that)
        {
            this.Position = that.Position;
            this.Velocity = that.Velocity;
            this.Color = that.Color;
            this.Scale = that.Scale;
            this.Rotation = that.Rotation;
            this.AngularVelocity = that.AngularVelocity;
            this.ParticleSystem = null;
            this.AnimationFrame = that.AnimationFrame;
            this.ElapsedLife = 0;
            this.MaxLife = that.MaxLife;
        }

        public bool IsDead
        {
            get
            {
                return this.ElapsedLife >= this.MaxLife;
            }
        }


        #region Pooling
        private static Pool<Particle> ParticlePool = new Pool<Particle>(NUMB_POOLED_PARTICLES);

        public static Particle GetPooledParticle() { return ParticlePool.Get(); }
        public static void ReturnPooledParticle(Particle p) {  ParticlePool.Return(p); }

        #endregion
    }
}
