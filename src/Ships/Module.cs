using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AAITD.Objects;
using AAITD.Particles;

namespace AAITD.Ships
{
    /// <summary>
    /// One part of a ship; ShipFactory sets its stats and, on weapons, the Activate delegate.
    /// </summary>
    public class Module : Object2D
    {
        /// <summary>
        /// Fires the module at a world point; null on modules that don't fire.
        /// </summary>
        public delegate void ActivateHandler(Module module, Vector2 target);

        public float Weight;
        public int HitPoints = 1;
        public int ShieldPoints;
        public float Thrust;
        /// <summary>
        /// Frames between shots, and the frames left until the next one.
        /// </summary>
        public float Cooldown;
        public float currentCooldown;
        public Texture2D Lights;
        public int Level;
        public int Index;
        public int ParentID;
        public int thrusterIndex;
        public ActivateHandler Activate;
        public bool IsExploded;

        public Module(Vector2 offset, string texture) : base(offset, texture)
        {
        }

        public override void Draw(SpriteBatch s)
        {
            base.Draw(s);
            if (Lights != null)
                s.Draw(Lights, Position, null, Color, Rotation, Graphics.GraphicsInfo.origin, Scale, SpriteEffects.None, Graphics.layer);
        }

        /// <summary>
        /// Blows the module up where it is; MainState then drops it from its debris.
        /// </summary>
        public void ExplodDebris()
        {
            Explode();
            IsExploded = true;
        }

        /// <summary>
        /// A ring, a flare and a burst of fireballs at the module's place.
        /// </summary>
        public void Explode()
        {
            AddParticle(ParticleManager.RingExplosionSystem, ParticleManager.RingExplosionParticlePrototype);
            AddParticle(ParticleManager.FlareExplosionSystem, ParticleManager.FlareExplosionParticlePrototype);
            ((PointEmitter)ParticleManager.FireballEmitter).EmitToSystem(5f, Vector2.UnitX, 8f, Position);
        }

        void AddParticle(ParticleSystem system, Particle prototype)
        {
            Particle particle = Particle.GetPooledParticle();
            particle.Prototype(prototype);
            particle.Position = Position;
            system.AddParticles(new List<Particle> { particle });
        }
    }
}
