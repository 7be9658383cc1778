using Microsoft.Xna.Framework;
using AAITD.Components;
using AAITD.Objects;
using AAITD.Particles;
using AAITD.Physics;

namespace AAITD.Ships
{
    /// <summary>
    /// A shot in flight; MainState tests it against the ships and calls OnCollision on a hit.
    /// </summary>
    public abstract class Projectile : Object2D
    {
        public int Damage;
        /// <summary>
        /// ID of the ship that fired it, which it never hits.
        /// </summary>
        public int SourceID;
        public bool fromPlayer;
        public int Level;
        public bool Armed = true;
        public bool IsDead;

        protected Projectile(Vector2 position, PhysicsWorld world)
        {
            Position = position;
            Physics = new PhysicsComponent(world);
        }

        public abstract bool CheckCollision(Ship ship, out Vector2 point);

        /// <summary>
        /// The ship takes the damage at the point and the shot is spent.
        /// </summary>
        public virtual void OnCollision(Ship ship, Vector2 point)
        {
            ship.TakeHit(Damage, point);
            Armed = false;
            ParticleManager.GenericSparkEmitter.EmitToSystem(6f, Vector2.UnitX, 3.5f, point);
        }
    }
}
