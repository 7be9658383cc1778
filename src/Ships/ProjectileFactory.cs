/*
 * Builds configured projectiles that all share the static PhysicsWorld, which has to be assigned
 * before any factory method is called. Each method sets damage from the level, a texture and the
 * source id, then returns the projectile.
 */
using System;

using AAITD.Components;
using AAITD.Content;
using AAITD.Physics;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AAITD.Ships
{
    public static class ProjectileFactory
    {
        public static PhysicsWorld world;

        public static Projectile GetBullet(Vector2 position, Vector2 direction, int level, int source)
        {
            // The direction is scaled into a velocity here, 2000 per unit of direction; the laser
            // below receives the direction unscaled.
            var target = new BulletProjectile(position, direction * 2000, world)
            {
                Damage = 1 + level / 2,
                Graphics = new GraphicsComponent(ContentLoader.GetTexture("circle")),
                SourceID = source,
            };
            target.Physics.BoundingRadius = 10.0f;
            return target;
        }

        public static Projectile GetRaycastBullet(Vector2 position, Vector2 direction, int level, int source)
        {
            var target = new LaserProjectile(position, direction, world)
            {
                Damage = 1 + level / 2,
                Graphics = new GraphicsComponent(ContentLoader.GetTexture("target")),
                SourceID = source,
                MaxRange = 10000f,
                Scale = new Vector2(1, 0.125f),
                Rotation = (float)Math.PI / 2f,
                Lifetime = 10,
                GFXPersist = true,
            };
            return target;
        }

        public static Projectile GetMissile(Vector2 position, Vector2 direction, int level, Ship target, int source)
        {
            // Spawned 25 units along the direction and moving at 400 per unit of direction, with
            // damage equal to the level.
            var missile = new MissileProjectile(position + direction * 25f, direction * 400, world, target)
            {
                Damage = level,
                Graphics = new GraphicsComponent(ContentLoader.GetTexture("missile")),
                SourceID = source
            };
            missile.Physics.BoundingRadius = 10.0f;
            return missile;
        }
    }
}
