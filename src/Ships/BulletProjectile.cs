using Microsoft.Xna.Framework;
using AAITD.Physics;

namespace AAITD.Ships
{
    /// <summary>
    /// A shot that flies with its velocity until it hits or its life runs out.
    /// </summary>
    public class BulletProjectile : Projectile
    {
        /// <summary>
        /// Seconds left to fly.
        /// </summary>
        public float Life = 2;

        public BulletProjectile(Vector2 position, Vector2 velocity, PhysicsWorld world) : base(position, world)
        {
            Physics.Velocity = velocity;
            Physics.SpeedCap = velocity.Length();
        }

        public override void Update(float elapsed)
        {
            base.Update(elapsed);
            Life -= elapsed;
            if (Life <= 0)
                IsDead = true;
        }

        public override bool CheckCollision(Ship ship, out Vector2 point)
        {
            return ship.Physics.Collide(new BoundingSphere(Util.ToVector3(Position), Physics.BoundingRadius), out point);
        }

        public override void OnCollision(Ship ship, Vector2 point)
        {
            base.OnCollision(ship, point);
            IsDead = true;
        }
    }
}
