/*
 * These tests use the shared game fixture to check three things. The first is how damage moves
 * from shields to modules, and when a module or ship becomes debris. The second is how the world
 * resolves two ships that overlap. The third is how generated levels grow in size until
 * LevelFactory.Reset.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;
using AAITD.Ships;
using AAITD.States;

namespace AAITD.Tests
{
    [Collection("Game")]
    public class ShipRulesTests
    {
        readonly GameFixture game;
        public ShipRulesTests(GameFixture game) { this.game = game; }

        [Fact]
        public void AHitTakesTheShieldThenTheNearestModuleWhichIsKnockedOffAsDebris()
        {
            game.Run(() =>
            {
                PlayTests.StartPlay();
                Ship ship = MainState.Player;
                Module cockpit = ship.Modules[0], thruster = ship.Modules[2];
                // Setting the thruster to 2 hit points lets the next hits show exactly how much
                // damage spills past the shield.
                thruster.HitPoints = 2;

                // The whole hit of 4 lands on the cockpit's shield, leaving 1, and the thruster is
                // untouched.
                ship.TakeHit(4, thruster.Position);
                Assert.Equal(1, cockpit.ShieldPoints);
                Assert.Equal(2, thruster.HitPoints);

                // Worked example: the 1 shield point left absorbs 1 of the 2 damage, and the
                // remaining 1 goes to the thruster at the hit point, leaving it 1.
                ship.TakeHit(2, thruster.Position);
                Assert.Equal(0, cockpit.ShieldPoints);
                Assert.Equal(1, thruster.HitPoints);

                // The last hit point knocks the thruster off the ship. It leaves Modules, Children
                // and the colliders, and becomes debris in the world, while the ship lives on.
                ship.TakeHit(1, thruster.Position);
                Assert.DoesNotContain(thruster, ship.Modules);
                Assert.DoesNotContain(thruster, ship.Children);
                Assert.Equal(2, ship.Physics.RelativeCompCollider.Count);
                Assert.Contains(thruster, MainState.Debris);
                Assert.Contains(thruster, MainState.world.enabledObjects);
                Assert.False(ship.IsDead);

                ship.TakeHit(1, cockpit.Position);
                ship.TakeHit(1, cockpit.Position);
                Assert.Equal(0, ship.CurrentHitPoints);
                Assert.True(ship.IsDead);
                // The count of 3 is the thruster plus, judging by the two colliders left, the
                // ship's two remaining modules.
                Assert.Equal(3, MainState.Debris.Count);
            });
        }

        [Fact]
        public void TwoShipsThatMeetCollideAndBounceApart()
        {
            game.Run(() =>
            {
                PlayTests.StartPlay();
                Ship a = ShipFactory.CreateEnemyShip(0), b = ShipFactory.CreateEnemyShip(0);
                a.Scripting.Wipe();
                b.Scripting.Wipe();
                // The ships are placed far from the level, 100 units apart, with a moving at 50
                // toward b.
                a.Position = new Vector2(5000, 0);
                b.Position = new Vector2(5100, 0);
                a.Physics.Velocity = new Vector2(50, 0);
                a.Update(0);
                b.Update(0);

                // A zero-time world update still detects and resolves the overlap.
                MainState.world.Update(0);

                Assert.True(a.Physics.Colliding && b.Physics.Colliding);
                // a ends up stopped or moving backward, while b is pushed forward.
                Assert.True(a.Physics.Velocity.X < 0.01f);
                Assert.True(b.Physics.Velocity.X > 0);

                // After b is moved away and a's flag is cleared, the flag stays clear, so only a
                // real overlap sets it.
                b.Position = new Vector2(6000, 0);
                a.Physics.Colliding = false;
                b.Update(0);
                MainState.world.Update(0);
                Assert.False(a.Physics.Colliding);
            });
        }

        [Fact]
        public void LevelsGrowAndKeepWithinTheTierTables()
        {
            game.Run(() =>
            {
                PlayTests.StartPlay();
                int enemies = MainState.CurrentLevel.Ships.Count;
                for (int i = 0; i < 6; i++)
                {
                    Level level = LevelFactory.GenLevel();
                    // The i-th generated level has exactly i+1 more ships than the starting level.
                    Assert.Equal(enemies + i + 1, level.Ships.Count);
                    Assert.DoesNotContain(level.Target, level.Ships);
                    Assert.NotEmpty(level.clouds);
                    Assert.All(level.Ships.Append(level.Target).SelectMany(s => s.Modules), m => Assert.InRange(m.Level, 0, 3));
                }
                // The seventh level is called from a local function declared below, and its
                // target's last module reaches the top level, 3.
                Assert.Equal(3, level3Tier());
                // Reset brings the ship count back to the starting level's count.
                LevelFactory.Reset();
                Assert.Equal(enemies, LevelFactory.GenLevel().Ships.Count);

                int level3Tier() => LevelFactory.GenLevel().Target.Modules.Last().Level;
            });
        }
    }
}
