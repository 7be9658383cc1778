/*
 * Each update the missile keeps or picks a target, turns its velocity toward it by a capped angle
 * at unchanged speed, points its sprite along the new heading, and then lets the bullet code count
 * down its life.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using AAITD.Physics;
using AAITD.States;

namespace AAITD.Ships
{
    /// <summary>
    /// A bullet that turns toward its target, or without one toward the nearest ship not its
    /// source.
    /// </summary>
    public class MissileProjectile : BulletProjectile
    {
        public Ship Target;
        /// <summary>
        /// Radians per second the missile can turn.
        /// </summary>
        public float TurnRate = 3;

        public MissileProjectile(Vector2 position, Vector2 velocity, PhysicsWorld world, Ship target) : base(position, velocity, world)
        {
            Target = target;
            // Six seconds of flight replaces the bullet's two.
            Life = 6;
        }

        public override void Update(float elapsed)
        {
            // Retargets to the nearest living ship that did not fire it; with none, it flies
            // straight.
            if (Target == null || Target.IsDead)
                Target = MainState.Ships.Where(s => s.ID != SourceID && !s.IsDead)
                    .OrderBy(s => Vector2.Distance(s.Position, Position)).FirstOrDefault();
            if (Target != null)
            {
                Vector2 velocity = Physics.Velocity;
                float heading = Util.Polar(velocity);
                // WrapAngle takes the shorter way: heading 170° and target bearing -170° give a
                // turn of +20°, not -340°.
                float turn = MathHelper.WrapAngle(Util.Polar(Target.Position - Position) - heading);
                // At TurnRate 3 and 1/60 s a frame, the turn is at most 0.05 radians.
                turn = MathHelper.Clamp(turn, -TurnRate * elapsed, TurnRate * elapsed);
                Physics.Velocity = Util.ConstructVector(heading + turn) * velocity.Length();
            }
            Rotation = Util.Polar(Physics.Velocity) + (float)Math.PI / 2;
            base.Update(elapsed);
        }
    }
}
