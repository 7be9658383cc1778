/*
 * Owns a list of live particles and drives them through lists of handler delegates: add handlers
 * run as particles arrive, update handlers run each step, death handlers run when life runs out,
 * and draw handlers run in Draw. Each handler call receives the UserData entry selected by the
 * particle's DataIndex, so several option profiles can share one system. The static effect methods
 * are ready-made handlers that read a DefaultUserOptions from that entry. Dead particles go back
 * to Particle's pool and leave the list at the end of Update.
 */
using AAITD.Components;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using AAITD.Graphics;
using Microsoft.Xna.Framework.Content;

namespace AAITD.Particles
{
    public class ParticleSystem : GraphicsComponent
    {

        public float AnimationScale;

        private List<ParticleAddHandler> onParticleAdd;
        public List<ParticleAddHandler> OnParticleAdd { get => onParticleAdd; protected set => onParticleAdd = value; }
        private List<ParticleUpdateHandler> onParticleUpdate;
        public List<ParticleUpdateHandler> OnParticleUpdate { get => onParticleUpdate; protected set => onParticleUpdate = value; }
        private List<ParticleDeathHandler> onParticleDeath;
        public List<ParticleDeathHandler> OnParticleDeath { get => onParticleDeath; protected set => onParticleDeath = value; }
        private List<ParticleDrawHandler> onParticleSystemDraw;
        public List<ParticleDrawHandler> OnParticleSystemDraw { get => onParticleSystemDraw; protected set => onParticleSystemDraw = value; }
        private List<Particle> particles;
        public List<Particle> Particles { get => particles; protected set => particles = value; }
        private List<object> userData;
        public List<object> UserData { get => userData; protected set => userData = value; }

        /// <summary>
        /// Per-profile settings read by the built-in effects, one instance per UserData entry.
        /// Effects that cast with 'as' fail with NullReferenceException on any other type; the hard
        /// casts throw InvalidCastException.
        /// </summary>
        public class DefaultUserOptions
        {
            public Color Color0;
            public Color Color1;
            public Gradient ColorGradient;
            public float LinearDamping;
            public float AngularDamping;
            public Vector2 ConstantForce;
            public Emitter ChildSystemEmitter;
            public int numbSecondaries;
            public float SizeBegin;
            public float SizeEnd;
            public int ForceProfile;
            public float ProfileProbability;
            public float ScaleVelocityRatio;
            public GraphicsInfo GraphicInfo;
        }

        /// <summary>
        /// UserData starts empty, so at least one entry must be added before any particle is added,
        /// updated or drawn, because every handler call indexes it.
        /// </summary>
        public ParticleSystem(GraphicsInfo info) : base(info)
        {
            init();
            OnParticleSystemDraw.Add(new ParticleDrawHandler(DefaultParticleDraw));
            UserData = new List<object>();
        }

        private void init()
        {
            OnParticleAdd = new List<ParticleAddHandler>();
            OnParticleUpdate = new List<ParticleUpdateHandler>();
            OnParticleDeath = new List<ParticleDeathHandler>();
            OnParticleSystemDraw = new List<ParticleDrawHandler>();
            Particles = new List<Particle>();
        }

        /// <summary>
        /// For each particle: run the update handlers, move by velocity and spin by angular
        /// velocity once per call (not scaled by elapsed), then age by one. A particle that reaches
        /// MaxLife gets the death handlers and returns to the pool in the same pass.
        /// </summary>
        public override void Update(float elapsed)
        {
            List<Particle> cleanup = new List<Particle>();
            foreach (Particle p in this.Particles)
            {
                foreach (ParticleUpdateHandler h in OnParticleUpdate)
                {
                    h(p, this, elapsed, UserData[p.DataIndex]);
                }
                p.Position += p.Velocity;
                p.Rotation += p.AngularVelocity;
                p.ElapsedLife++;
                if (p.IsDead)
                {
                    cleanup.Add(p);
                    foreach (ParticleDeathHandler h in OnParticleDeath)
                    {
                        h(p, this, UserData[p.DataIndex]);
                    }
                    Particle.ReturnPooledParticle(p);
                }

            }
            // Removal waits until after the loop, since changing Particles inside its foreach
            // throws InvalidOperationException.
            foreach (Particle p in cleanup)
            {
                this.Particles.Remove(p);
            }
            cleanup.Clear();
        }

        public void Draw(SpriteBatch camera)
        {
            // Handler-major order: the first handler submits every particle before the second
            // handler starts.
            foreach (ParticleDrawHandler handler in OnParticleSystemDraw)
            {
                foreach (Particle p in Particles)
                {
                    handler(p, this, camera, UserData[p.DataIndex]);
                }
            }
        }

        public void AddParticles(IList<Particle> particles)
        {
            AddParticles(particles, null);
        }

        /// <summary>
        /// e may be null; the one-argument overload passes null to the add handlers.
        /// </summary>
        public void AddParticles(IList<Particle> particles, Emitter e)
        {

            foreach (Particle particle in particles)
            {
                // Every arriving particle starts on profile 0. An add handler such as
                // ParticleProfileController can reassign DataIndex, and the handlers after it then
                // receive the new profile's entry, because the argument is read again for each
                // call.
                particle.DataIndex = 0;
                foreach (ParticleAddHandler handler in OnParticleAdd)
                {
                    handler(particle, this, e, UserData[particle.DataIndex]);
                }
                this.Particles.Add(particle);
            }
        }


        #region Particle Effects
        public static void ParticleFadeEffect(Particle p, ParticleSystem s, double elapsed, object userdata)
        {
            DefaultUserOptions userOpt = userdata as DefaultUserOptions;
            // At half life the colour is an even mix of Color0 and Color1.
            p.Color = Color.Lerp(userOpt.Color0, userOpt.Color1, p.LifeFactor);
        }

        public static void ParticleDampEffect(Particle p, ParticleSystem s, double elapsed, object userdata)
        {
            DefaultUserOptions userOpt = userdata as DefaultUserOptions;
            // Divides by the damping each update, so a damping of 1.25 scales velocity by 0.8 per
            // call; values below 1 speed particles up.
            p.AngularVelocity *= 1 / userOpt.AngularDamping;
            p.Velocity *= 1 / userOpt.LinearDamping;
        }

        public static void DefaultParticleDraw(Particle p, ParticleSystem s, SpriteBatch spriteBatch, object userData)
        {
            DefaultUserOptions userOpt = userData as DefaultUserOptions;
            Texture2D Texture = userOpt.GraphicInfo.texture;
            spriteBatch.Draw(Texture, p.Position, null, p.Color, p.Rotation, userOpt.GraphicInfo.origin, p.Scale, SpriteEffects.None, 0f);
        }

        public static void ParticleForceEffect(Particle p, ParticleSystem s, double elapsed, object userData)
        {
            DefaultUserOptions userOpt = userData as DefaultUserOptions;
            // ConstantForce scaled by elapsed is added to velocity, which Update then adds to
            // position.
            p.Velocity += userOpt.ConstantForce * (float)elapsed;
        }

        /// <summary>
        /// Death handler: moves the shared child emitter to the dying particle and emits there; the
        /// emitter keeps that position afterwards.
        /// </summary>
        public static void EmitToNewSystemEffect(Particle p, ParticleSystem s, object userData)
        {
            DefaultUserOptions userOpt = userData as DefaultUserOptions;
            userOpt.ChildSystemEmitter.Transform.RelativePosition = p.Position;
            userOpt.ChildSystemEmitter.EmitToSystem();
        }

        public static void DelayedFadeToAlpha(Particle p, ParticleSystem s, double elapsed, object userdata)
        {
            DefaultUserOptions userOpt = userdata as DefaultUserOptions;
            // Two phases: the first half of life blends Color0 to Color1, the second fades Color1
            // to all-zero transparent. At LifeFactor 0.75 the second branch uses 0.5, half-way to
            // transparent.
            float midway = p.LifeFactor;
            if (midway < 0.5f)
            {
                p.Color = Color.Lerp(userOpt.Color0, userOpt.Color1, (midway) * 2.0f);
            }
            else
            {
                p.Color = Color.Lerp(userOpt.Color1, userOpt.Color1 * 0, ((midway) - 0.5f) * 2.0f);
            }
        }

        public static void GradientColorController(Particle p, ParticleSystem s, double elapsed, object userdata)
        {
            DefaultUserOptions userOpt = (DefaultUserOptions)userdata;
            p.Color = userOpt.ColorGradient[p.LifeFactor];
        }

        public static void ParticleRotateToVelocity(Particle p, ParticleSystem s, double elapsed, object userdata)
        {
            // Turns the sprite to face along its motion; Atan2 of a zero velocity gives 0.
            p.Rotation = (float)Math.Atan2(p.Velocity.Y, p.Velocity.X);
        }

        /// <summary>
        /// Update handler: each step, a living particle emits numbSecondaries particles from its
        /// position through the child emitter, which must be a PointEmitter.
        /// </summary>
        public static void ParticleEmitSecondary(Particle p, ParticleSystem s, double elapsed, object userdata)
        {
            if (!p.IsDead)
            {
                DefaultUserOptions userOpt = userdata as DefaultUserOptions;
                PointEmitter e = userOpt.ChildSystemEmitter as PointEmitter;
                e.Transform.RelativePosition = p.Position;
                e.EmitToSystem(userOpt.numbSecondaries);
            }
        }

        public static void ParticleSizeController(Particle p, ParticleSystem s, double elapsed, object userdata)
        {
            DefaultUserOptions userOpt = userdata as DefaultUserOptions;
            p.Scale = MathHelper.Lerp(userOpt.SizeBegin , userOpt.SizeEnd, p.LifeFactor);
        }

        /// <summary>
        /// Add handler; as the first add handler it receives profile 0's options. ForceProfile -1
        /// picks at random: indices are tried from last to first, each passing with
        /// ProfileProbability and overwriting the choice, so the lowest passing index wins. With 3
        /// profiles and probability 0.5, index 0 comes out 62.5% of the time (it passes, or nothing
        /// passes), index 1 25%, and index 2 12.5%.
        /// </summary>
        public static void ParticleProfileController(Particle p, ParticleSystem s, Emitter e, object userData)
        {
            DefaultUserOptions userOpt = (DefaultUserOptions)userData;

            if (userOpt.ForceProfile != -1)
            {
                p.DataIndex = userOpt.ForceProfile;
            }
            else
            {
                int profile = 0;
                for (int i = s.UserData.Count - 1; i > -1; i--)
                {
                    float r = (float)Util.Random.NextDouble();
                    if (r < userOpt.ProfileProbability)
                    {
                        profile = i;
                    }
                }
                p.DataIndex = profile;
            }
        }

        public static void ScaleToVelocityController(Particle p, ParticleSystem s, double elapsed, object userdata)
        {
            DefaultUserOptions userOpt = (DefaultUserOptions)userdata;
            // Scale follows speed: speed 4 with ratio 0.25 gives scale 1.
            p.Scale = p.Velocity.Length() * userOpt.ScaleVelocityRatio;
        }


        public static void RandomParticleRotation(Particle p, ParticleSystem s, Emitter e, object userData)
        {
            // Add handler: a random angle from 0 up to, but not including, 2π.
            p.Rotation = MathHelper.TwoPi * (float)Util.Random.NextDouble();
        }

        #endregion
    }
}
