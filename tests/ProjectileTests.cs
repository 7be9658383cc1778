/*
 * These tests check how projectiles behave inside a running game, using the shared fixture in the
 * "Game" collection. Most tests build one play session through EnemyAbove, which leaves only the
 * player and one still enemy. Each then fires, places or builds a projectile and moves time
 * forward, either for the whole game through MainState.Current.Update or for the projectile alone
 * through its own Update. Damage is measured as the sum of module shield points and ship hit
 * points, because a hit can take from either.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;
using AAITD.Ships;
using AAITD.States;

namespace AAITD.Tests
{
    [Collection("Game")]
    public class ProjectileTests
    {
        /// <summary>
        /// One sixtieth of a second is the time step passed to every update in these tests.
        /// </summary>
        const float Frame = 1 / 60f;
        readonly GameFixture game;
        public ProjectileTests(GameFixture game) { this.game = game; }

        /// <summary>
        /// Play with one enemy straight above the player and nothing else in the level.
        /// </summary>
        static Ship EnemyAbove(float distance)
        {
            PlayTests.StartPlay();
            Ship enemy = MainState.CurrentLevel.Ships[0];
            // Only the player and this enemy are kept, so no projectile can hit some other ship
            // and change the numbers being measured.
            MainState.Ships.RemoveAll(s => s != MainState.Player && s != enemy);
            enemy.Scripting.Wipe();
            // Subtracting from Y puts the enemy straight above the player, in line with a shot
            // fired along -Y.
            enemy.Position = MainState.Player.Position - new Vector2(0, distance);
            // A zero-length update lets the ship take in its new position without moving it.
            enemy.Update(0);
            return enemy;
        }

        [Fact]
        public void ThePlayersGunFiresAtTheCursorAndDamagesTheEnemyInLine()
        {
            game.Run(() =>
            {
                Ship enemy = EnemyAbove(600);
                MainState main = MainState.Current;
                // Shields and hit points are summed because the test only checks the total loss,
                // not which of the two took it.
                int shields = enemy.Modules.Sum(m => m.ShieldPoints), hitPoints = enemy.CurrentHitPoints;
                // Single requires exactly one player module with an Activate delegate, and that
                // module is taken to be the gun.
                Module gun = MainState.Player.Modules.Single(m => m.Activate != null);

                gun.Activate(gun, enemy.Position);
                main.Update(Frame);

                // After one frame, exactly one projectile exists, and it must be a laser.
                LaserProjectile laser = Assert.IsType<LaserProjectile>(MainState.Projectiles.Single());
                Assert.True(laser.fromPlayer);
                // The laser is no longer armed, so its one hit has already been used on the enemy.
                Assert.False(laser.Armed);
                Assert.Equal(shields + hitPoints - laser.Damage, enemy.Modules.Sum(m => m.ShieldPoints) + enemy.CurrentHitPoints);
            });
        }

        [Fact]
        public void AProjectileNeverHitsItsSourceShip()
        {
            game.Run(() =>
            {
                Ship enemy = EnemyAbove(600);
                Ship player = MainState.Player;
                int hitPoints = player.CurrentHitPoints, shields = player.Modules.Sum(m => m.ShieldPoints);
                // The bullet starts at the player's own position and carries the player's ID, so
                // it overlaps its source from the first frame.
                Projectile bullet = ProjectileFactory.GetBullet(player.Position, Vector2.UnitX, 0, player.ID);
                MainState.Projectiles.Add(bullet);

                MainState.Current.Update(Frame);

                // If the bullet is still armed, it did not spend its hit on the player it
                // overlaps.
                Assert.True(bullet.Armed);
                Assert.Equal(hitPoints, player.CurrentHitPoints);
                Assert.Equal(shields, player.Modules.Sum(m => m.ShieldPoints));
            });
        }

        [Fact]
        public void ALaserHitsOnceAndIsDrawnForItsLifetime()
        {
            game.Run(() =>
            {
                Ship enemy = EnemyAbove(600);
                // The laser starts 100 units above the player and points up (-Y), toward the enemy
                // 600 units above.
                LaserProjectile laser = (LaserProjectile)ProjectileFactory.GetRaycastBullet(MainState.Player.Position - new Vector2(0, 100), -Vector2.UnitY, 0, MainState.Player.ID);
                MainState.Projectiles.Add(laser);
                int shields = enemy.Modules.Sum(m => m.ShieldPoints);

                // The loop runs one frame for each unit of Lifetime, and the laser must stay in
                // the list for every one of those frames.
                for (int i = 0; i < laser.Lifetime; i++)
                {
                    MainState.Current.Update(Frame);
                    Assert.Contains(laser, MainState.Projectiles);
                }
                // Damage was taken once over all those frames, and it came only from shields.
                Assert.Equal(shields - laser.Damage, enemy.Modules.Sum(m => m.ShieldPoints));
                // One frame past its Lifetime, the laser has been removed.
                MainState.Current.Update(Frame);
                Assert.DoesNotContain(laser, MainState.Projectiles);
            });
        }

        [Fact]
        public void ABulletHitsLikeASphereAndDiesAfterItsLife()
        {
            game.Run(() =>
            {
                Ship enemy = EnemyAbove(600);
                // At 70 units below the enemy's centre, the bullet counts as hitting, while at 200
                // units below it does not.
                var bullet = (BulletProjectile)ProjectileFactory.GetBullet(enemy.Position + new Vector2(0, 70), Vector2.UnitX, 0, MainState.Player.ID);
                Vector2 point;
                Assert.True(bullet.CheckCollision(enemy, out point));
                bullet.OnCollision(enemy, point);
                Assert.True(bullet.IsDead);

                var stray = (BulletProjectile)ProjectileFactory.GetBullet(enemy.Position + new Vector2(0, 200), Vector2.UnitX, 0, MainState.Player.ID);
                Assert.False(stray.CheckCollision(enemy, out point));
                // Worked example: the stray bullet lives to Life minus 1/120 s, then one more
                // frame takes it to Life plus 1/120 s, which is past its Life.
                stray.Update(stray.Life - Frame / 2);
                Assert.False(stray.IsDead);
                stray.Update(Frame);
                Assert.True(stray.IsDead);
            });
        }

        [Fact]
        public void AMissileTurnsTowardTheNearestShipNotItsSource()
        {
            game.Run(() =>
            {
                Ship enemy = EnemyAbove(600);
                // The missile has no target and the enemy as its source, so the nearest other ship
                // is the player below it (+Y).
                Projectile missile = ProjectileFactory.GetMissile(enemy.Position, Vector2.UnitX, 1, null, enemy.ID);
                // The starting heading is +X, so its dot product with +Y is 0, and any turn toward
                // the player makes it larger.
                float before = Vector2.Dot(Vector2.Normalize(missile.Physics.Velocity), Vector2.UnitY);

                missile.Update(Frame);

                Assert.True(Vector2.Dot(Vector2.Normalize(missile.Physics.Velocity), Vector2.UnitY) > before);
                // Turning changes the missile's direction but keeps its speed at 400.
                Assert.Equal(400, missile.Physics.Velocity.Length(), 2);

                // A missile given a target keeps it over the nearer ship.
                var aimed = (MissileProjectile)ProjectileFactory.GetMissile(enemy.Position, Vector2.UnitX, 1, MainState.Player, 0);
                aimed.Update(Frame);
                Assert.Same(MainState.Player, aimed.Target);
            });
        }
    }
}
