/*
 * Builds batches of particles from a template and hands them to its ParticleSystem. Each Emit
 * overload takes particles from Particle's pool, copies Prototype into them, and sets position,
 * velocity and angular velocity from EmitterSettings. Overloads that change direction or speed
 * overwrite fields of EmitterSettings for the batch and put the old values back before returning.
 * Update emits on a timer, and the EmitToSystem overloads pass a batch to
 * ParticleSystem.AddParticles.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace AAITD.Particles
{
    public class PointEmitter : Emitter
    {
        /// <summary>
        /// Time left until the next timed emission; starting at 0 makes the first Update emit at
        /// once.
        /// </summary>
        protected float CurrentEmitCountdown = 0;
        public EmitterSettings EmitterSettings;
        /// <summary>
        /// Template copied into every emitted particle, which sets for example its MaxLife and
        /// Color.
        /// </summary>
        public Particle Prototype;
        public object UserData;
        private ParticleSystem particleSystem;
        public override ParticleSystem ParticleSystem { get => particleSystem; set => particleSystem = value; }

        public override List<Particle> Emit()
        {
            // The count comes from GetNumbParticles, so it runs from NumbParticlesMin up to
            // NumbParticlesMax minus one.
            int numbParticles = this.EmitterSettings.GetNumbParticles();
            List<Particle> ret = new List<Particle>();
            for (int i = 0; i < numbParticles; i++)
            {
                Particle newParticle = Particle.GetPooledParticle();
                newParticle.Prototype(this.Prototype);
                // Prototype copies the template's position and velocity, so these lines replace
                // them with per-particle values.
                newParticle.Position = this.Position;
                newParticle.Velocity = this.EmitterSettings.GetVelocity();
                newParticle.AngularVelocity = this.EmitterSettings.GetAngularVelocity();
                ret.Add(newParticle);
            }

            return ret;
        }
        /// <summary>
        /// Only the angle of direction matters; its length is ignored.
        /// </summary>
        public virtual List<Particle> Emit(Vector2 direction)
        {
            int numbParticles = this.EmitterSettings.GetNumbParticles();
            List<Particle> ret = new List<Particle>();
            float emitDir = this.EmitterSettings.EmitDirection;
            // Temporarily points the settings at the given direction; the original angle is
            // restored after the loop, so later emissions are unaffected.
            this.EmitterSettings.EmitDirection = (float)Math.Atan2(direction.Y, direction.X);
            for (int i = 0; i < numbParticles; i++)
            {
                Particle newParticle = Particle.GetPooledParticle();
                newParticle.Prototype(this.Prototype);
                newParticle.Position = this.Position;
                newParticle.Velocity = this.EmitterSettings.GetVelocity();
                newParticle.AngularVelocity = this.EmitterSettings.GetAngularVelocity();
                ret.Add(newParticle);
            }
            this.EmitterSettings.EmitDirection = emitDir;
            return ret;
        }

        /// <summary>
        /// Emits exactly number particles; zero or a negative number gives an empty list.
        /// </summary>
        public virtual List<Particle> Emit(int number)
        {
            int numbParticles = number;
            List<Particle> ret = new List<Particle>();
            for (int i = 0; i < numbParticles; i++)
            {
                Particle newParticle = Particle.GetPooledParticle();
                newParticle.Prototype(this.Prototype);
                newParticle.Position = this.Position;
                newParticle.Velocity = this.EmitterSettings.GetVelocity();
                newParticle.AngularVelocity = this.EmitterSettings.GetAngularVelocity();
                ret.Add(newParticle);
            }

            return ret;
        }

        /// <summary>
        /// Same, but spawns at position instead of the emitter's own Position.
        /// </summary>
        public virtual List<Particle> Emit(int number, Vector2 position)
        {
            int numbParticles = number;
            List<Particle> ret = new List<Particle>();
            for (int i = 0; i < numbParticles; i++)
            {
                Particle newParticle = Particle.GetPooledParticle();
                newParticle.Prototype(this.Prototype);
                newParticle.Position = position;
                newParticle.Velocity = this.EmitterSettings.GetVelocity();
                newParticle.AngularVelocity = this.EmitterSettings.GetAngularVelocity();
                ret.Add(newParticle);
            }

            return ret;
        }


        /// <summary>
        /// Only VelocityMax is replaced, so speeds fall between the settings' VelocityMin and
        /// velocity.
        /// </summary>
        public virtual List<Particle> Emit(int number, Vector2 direction, float velocity)
        {
            int numbParticles = number;
            List<Particle> ret = new List<Particle>();
            float emitDir = this.EmitterSettings.EmitDirection;
            float emitVel = this.EmitterSettings.VelocityMax;
            this.EmitterSettings.EmitDirection = (float)Math.Atan2(direction.Y, direction.X);
            this.EmitterSettings.VelocityMax = velocity;
            for (int i = 0; i < numbParticles; i++)
            {
                Particle newParticle = Particle.GetPooledParticle();
                newParticle.Prototype(this.Prototype);
                newParticle.Position = this.Position;
                newParticle.Velocity = this.EmitterSettings.GetVelocity();
                newParticle.AngularVelocity = this.EmitterSettings.GetAngularVelocity();
                ret.Add(newParticle);
            }
            this.EmitterSettings.EmitDirection = emitDir;
            this.EmitterSettings.VelocityMax = emitVel;
            return ret;
        }


        /// <summary>
        /// A fractional count: the loop emits the whole part, and the remainder is emitted with
        /// probability equal to its size. A number of 2.3 gives 2 particles, plus a third 30% of
        /// the time. Speeds lie between velocity/2 and velocity.
        /// </summary>
        public virtual List<Particle> Emit(float number, Vector2 direction, float velocity, Vector2 position)
        {
            float numbParticles = number;
            List<Particle> ret = new List<Particle>();
            float emitDir = this.EmitterSettings.EmitDirection;
            float emitVel = this.EmitterSettings.VelocityMax;
            float emitVelMin = this.EmitterSettings.VelocityMin;
            this.EmitterSettings.EmitDirection = (float)Math.Atan2(direction.Y, direction.X);
            // All three overwritten fields are restored after emission.
            this.EmitterSettings.VelocityMin = velocity / 2.0f;
            this.EmitterSettings.VelocityMax = velocity;
            while (numbParticles >= 1)
            {
                Particle newParticle = Particle.GetPooledParticle();
                newParticle.Prototype(this.Prototype);
                newParticle.Position = position;
                newParticle.Velocity = this.EmitterSettings.GetVelocity();
                newParticle.AngularVelocity = this.EmitterSettings.GetAngularVelocity();
                ret.Add(newParticle);
                numbParticles--;
            }
            // After the loop numbParticles is below 1, and positive only when a fractional
            // remainder is left.
            if (numbParticles > 0 && Util.Random .NextDouble() < numbParticles)
            {
                Particle newParticle = Particle.GetPooledParticle();
                newParticle.Prototype(this.Prototype);
                newParticle.Position = position;
                newParticle.Velocity = this.EmitterSettings.GetVelocity();
                newParticle.AngularVelocity = this.EmitterSettings.GetAngularVelocity();
                ret.Add(newParticle);
            }

            this.EmitterSettings.EmitDirection = emitDir;
            this.EmitterSettings.VelocityMax = emitVel;
            this.EmitterSettings.VelocityMin = emitVelMin;
            return ret;
        }

        /// <summary>
        /// The countdown is reset to EmitTime rather than advanced by it, so overshoot is dropped.
        /// With EmitTime 50 and elapsed 16, emissions come every fourth call (0 to -16, then 34,
        /// 18, 2, -14).
        /// </summary>
        public override void Update(float elapsed)
        {
            CurrentEmitCountdown -= elapsed;
            if (CurrentEmitCountdown <= 0)
            {
                EmitToSystem();
                CurrentEmitCountdown = this.EmitterSettings.EmitTime;
            }
            base.Update(elapsed);
        }

        /// <summary>
        /// Passes this emitter to the add handlers; the overloads that call AddParticles without it
        /// give those handlers null.
        /// </summary>
        public override void EmitToSystem()
        {
            this.ParticleSystem.AddParticles(Emit(), this); 
        }
        public void EmitToSystem(Vector2 direction)
        {
            this.ParticleSystem.AddParticles(Emit(direction));
        }
        public void EmitToSystem(int number)
        {
            this.ParticleSystem.AddParticles(Emit(number));
        }

        public void EmitToSystem(int number, Vector2 direction, float velocity)
        {
            this.ParticleSystem.AddParticles(Emit(number, direction, velocity));
        }

        public void EmitToSystem(float number, Vector2 direction, float velocity, Vector2 position)
        {
            this.ParticleSystem.AddParticles(Emit(number, direction, velocity, position),this);
        }

    }
}
