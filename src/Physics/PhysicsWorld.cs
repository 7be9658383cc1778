/*
 * Runs one collision pass over enabledObjects per update: each unordered pair is tested once,
 * skipped unless both are collidable and share a mask bit, then tested sphere by sphere. On
 * contact both bodies are flagged Colliding, each side's callback gets the other object and the
 * contact point, and an impulse along the line between centres changes their velocities.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using AAITD.Components;
using AAITD.Objects;

namespace AAITD.Physics
{
    /// <summary>
    /// Holds the objects whose PhysicsComponent is attached and resolves collisions among them;
    /// each object integrates its own motion in PhysicsComponent.Update.
    /// </summary>
    public class PhysicsWorld
    {
        public List<Object2D> enabledObjects = new List<Object2D>();

        public void Update(float elapsed)
        {
            for (int i = 0; i < enabledObjects.Count; i++)
            {
                // Starting j at i + 1 skips self-tests and repeats, so 4 objects give 6 pair
                // tests.
                for (int j = i + 1; j < enabledObjects.Count; j++)
                {
                    Object2D a = enabledObjects[i], b = enabledObjects[j];
                    PhysicsComponent pa = a.Physics, pb = b.Physics;
                    // The masks are bit sets: masks 1 and 2 share no bit, so that pair is never
                    // tested.
                    if (!pa.Collidable || !pb.Collidable || (pa.CollisionMask & pb.CollisionMask) == 0)
                        continue;

                    Vector2 point;
                    if (Collide(pa, pb, out point))
                    {
                        pa.Colliding = true;
                        pb.Colliding = true;
                        if (pa.ObjectCollisionDetected != null) pa.ObjectCollisionDetected(b, point);
                        if (pb.ObjectCollisionDetected != null) pb.ObjectCollisionDetected(a, point);
                        // Callbacks run before Bounce, so handlers still see the velocities from
                        // before the impact.
                        Bounce(pa, pb);
                    }
                }
            }
        }

        static bool Collide(PhysicsComponent a, PhysicsComponent b, out Vector2 point)
        {
            point = Vector2.Zero;
            // Only b's spheres are walked, each against all of a, and the first hit wins; with no
            // spheres it returns false and point stays zero.
            foreach (BoundingSphere sphere in b.GlobalCompositeCollider)
            {
                if (a.Collide(sphere, out point))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Exchanges momentum along the line between the two centres; a body that is not Dynamic
        /// counts as immovable.
        /// </summary>
        static void Bounce(PhysicsComponent a, PhysicsComponent b)
        {
            // An inverse mass of 0 makes a body take no velocity change.
            float inverseA = a.Dynamic ? 1 / a.Mass : 0;
            float inverseB = b.Dynamic ? 1 / b.Mass : 0;
            Vector2 normal = b.Position - a.Position;
            if (inverseA + inverseB == 0 || normal == Vector2.Zero)
                return;
            normal.Normalize();

            float approach = Vector2.Dot(b.Velocity - a.Velocity, normal);
            // A pair already moving apart or at rest along the normal gets no impulse, so
            // overlapping bodies that are separating are not pushed back together.
            if (approach >= 0)
                return;

            // Masses 1 and 1, elasticity 0.5, a at 10 toward a resting b: approach -10, impulse
            // 7.5, so a ends at 2.5 and b at 7.5.
            float impulse = -(1 + Math.Min(a.Elasticity, b.Elasticity)) * approach / (inverseA + inverseB);
            a.Velocity -= normal * impulse * inverseA;
            b.Velocity += normal * impulse * inverseB;
        }
    }
}
