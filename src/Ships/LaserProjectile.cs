using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AAITD.Physics;

namespace AAITD.Ships
{
    /// <summary>
    /// A ray from its position along its direction that hits at most once, drawn as a beam.
    /// </summary>
    public class LaserProjectile : Projectile
    {
        public float MaxRange;
        /// <summary>
        /// Updates the beam stays drawn when GFXPersist is set.
        /// </summary>
        public int Lifetime;
        public bool GFXPersist;

        Vector2 direction;
        Vector2? end;
        int age;

        public LaserProjectile(Vector2 position, Vector2 direction, PhysicsWorld world) : base(position, world)
        {
            this.direction = direction;
        }

        /// <summary>
        /// Without GFXPersist the beam lives for one update only.
        /// </summary>
        public override void Update(float elapsed)
        {
            base.Update(elapsed);
            age++;
            if (age > (GFXPersist ? Lifetime : 1))
                IsDead = true;
        }

        public override bool CheckCollision(Ship ship, out Vector2 point)
        {
            return ship.Physics.Collide(new Ray(Util.ToVector3(Position), Util.ToVector3(direction)), MaxRange, out point);
        }

        public override void OnCollision(Ship ship, Vector2 point)
        {
            base.OnCollision(ship, point);
            end = point;
        }

        public override void Draw(SpriteBatch s)
        {
            Texture2D texture = Graphics.GraphicsInfo.texture;
            float length = end.HasValue ? Vector2.Distance(Position, end.Value) : MaxRange;
            s.Draw(texture, Position, null, Color, Util.Polar(direction), new Vector2(0, texture.Height / 2f), new Vector2(length / texture.Width, Scale.Y), SpriteEffects.None, Graphics.layer);
        }
    }
}
