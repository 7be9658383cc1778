/*
 * Plays the real game through its menus, level changes, swaps, game over, pause and enemy AI.
 * Every test runs its body on the game thread through GameFixture.Run and reaches play through
 * StartPlay. The game's static state outlives each test, so StartPlay first unwinds the state
 * stack to the title.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;
using AAITD.Components;
using AAITD.Graphics;
using AAITD.Scripts;
using AAITD.Ships;
using AAITD.States;

namespace AAITD.Tests
{
    /// <summary>
    /// One GameFixture, and so one Game1, is shared by every test in this collection, and xUnit
    /// runs them one after another.
    /// </summary>
    [Collection("Game")]
    public class PlayTests
    {
        const float Frame = 1 / 60f;
        readonly GameFixture game;
        public PlayTests(GameFixture game) { this.game = game; }

        /// <summary>
        /// Title's Start Game, then the intro's, as a player reaches play.
        /// </summary>
        internal static MainState StartPlay()
        {
            // Popping to the title first gives a known stack whatever the previous test left
            // behind.
            GlobalStateManager.PopToTitle();
            GlobalStateManager.titleState.buttons[0].onButtonPress();
            GlobalStateManager.introState.buttons[0].onButtonPress();
            return (MainState)GlobalStateManager.Peek();
        }

        [Fact]
        public void PlayStartsWithThePlayerAtTheSpawnPointAmongTheLevelsShips()
        {
            game.Run(() =>
            {
                MainState main = StartPlay();
                Assert.Same(main, MainState.Current);
                Assert.Equal(MainState.CurrentLevel.SpawnPoint, MainState.Player.Position);
                Assert.True(MainState.Player.IsPlayer);
                // Sequence equality checks order too: player first, then the level's ships, then
                // the Target.
                Assert.Equal(new[] { MainState.Player }.Concat(MainState.CurrentLevel.Ships).Append(MainState.CurrentLevel.Target), MainState.Ships);
                Assert.All(MainState.Ships, s => Assert.Contains(s, MainState.world.enabledObjects));

                // With the player and the Target alive, one frame must not push any other screen.
                main.Update(Frame);
                Assert.Same(main, GlobalStateManager.Peek());
            });
        }

        [Fact]
        public void SwapHandsTheControllerAndTheCameraToTheOtherShip()
        {
            game.Run(() =>
            {
                MainState main = StartPlay();
                Ship old = MainState.Player, other = MainState.CurrentLevel.Ships[0];
                other.Position = old.Position + new Vector2(500, 0);
                // A zeroed counter keeps this swap from being refused as too soon.
                MainState.counter = 0;

                MainState.Swap(old, other);

                Assert.Same(other, MainState.Player);
                Assert.True(other.IsPlayer);
                Assert.False(old.IsPlayer);
                Assert.DoesNotContain(Camera.Instance, old.Children);
                PanTransition pan = Assert.IsType<PanTransition>(GlobalStateManager.Peek());
                // 56 frames, about 0.93 s, is what the test allows for the pan to finish and pop
                // back to play.
                for (int i = 0; i < 56; i++)
                    pan.Update(Frame);
                Assert.Same(main, GlobalStateManager.Peek());
                Assert.Same(other, Camera.Instance.Parent);
                Assert.Equal(other.Position, Camera.Instance.Position);

                // Too soon after the last swap, and too far away, nothing happens.
                MainState.Swap(other, old);
                // Zeroing the counter again leaves distance as the only reason to refuse; 1300 px
                // is beyond the reach that 500 px was within.
                MainState.counter = 0;
                old.Position = other.Position + new Vector2(1300, 0);
                MainState.Swap(other, old);
                Assert.Same(other, MainState.Player);
            });
        }

        [Fact]
        public void DestroyingTheTargetLeadsToTheNextLevel()
        {
            game.Run(() =>
            {
                MainState main = StartPlay();
                Level first = MainState.CurrentLevel;
                // Shields soak damage first and a hit removes only the nearest module, so hits
                // repeat until every module is gone.
                while (!first.Target.IsDead)
                    first.Target.TakeHit(1000, first.Target.Position);

                // This single frame must notice the dead Target and push the end screen.
                main.Update(Frame);

                EndState next = Assert.IsType<EndState>(GlobalStateManager.Peek());
                Assert.Same(GlobalStateManager.transitionState.buttons, next.buttons);
                // The next level is already set up under the end screen, with the player back in
                // the world at the new spawn point.
                Assert.NotSame(first, MainState.CurrentLevel);
                Assert.Contains(MainState.Player, MainState.Ships);
                Assert.Contains(MainState.Player, MainState.world.enabledObjects);
                Assert.Contains(MainState.CurrentLevel.Target, MainState.Ships);
                Assert.Equal(MainState.CurrentLevel.SpawnPoint, MainState.Player.Position);

                // Continuing returns to the same MainState, not a new one.
                next.buttons[0].onButtonPress();
                Assert.Same(main, GlobalStateManager.Peek());
            });
        }

        [Fact]
        public void EachLevelHasOneMoreEnemyUntilTheGameReturnsToTheTitle()
        {
            game.Run(() =>
            {
                MainState main = StartPlay();
                // The first level has 2 + 0 enemies, and each cleared level adds one, giving 3 and
                // then 4.
                Assert.Equal(2, MainState.CurrentLevel.Ships.Count);
                for (int enemies = 3; enemies <= 4; enemies++)
                {
                    while (!MainState.CurrentLevel.Target.IsDead)
                        MainState.CurrentLevel.Target.TakeHit(1000, MainState.CurrentLevel.Target.Position);
                    main.Update(Frame);
                    GlobalStateManager.transitionState.buttons[0].onButtonPress();
                    Assert.Equal(enemies, MainState.CurrentLevel.Ships.Count);
                }

                // Going back through the title restarts the level count at 2.
                StartPlay();
                Assert.Equal(2, MainState.CurrentLevel.Ships.Count);
            });
        }

        [Fact]
        public void EndScreensShowTheirFirstButtonOnlyOnceTheVeilHasFadedIn()
        {
            game.Run(() =>
            {
                var buttons = new List<Button> { new Button(true, "First", Vector2.Zero, () => { }, false) };
                var end = new EndState(buttons, new ScriptState(), Color.Gray);
                // A SpriteBatch needs the game's GraphicsDevice, which this thread owns.
                using var batch = new SpriteBatch(game.Game.GraphicsDevice);
                // The button is expected to stay hidden for 254 draw and update pairs and to show
                // on the 255th.
                for (int i = 0; i < 254; i++)
                {
                    end.Draw(batch);
                    end.Update(Frame);
                }
                Assert.False(buttons[0].visible);
                end.Draw(batch);
                end.Update(Frame);
                Assert.True(buttons[0].visible);
            });
        }

        [Fact]
        public void ThePlayersDeathShowsGameOverWhichReturnsToTheTitle()
        {
            game.Run(() =>
            {
                MainState main = StartPlay();
                // As with the Target, hits repeat until no module is left.
                while (!MainState.Player.IsDead)
                    MainState.Player.TakeHit(1000, MainState.Player.Position);

                main.Update(Frame);

                EndState over = Assert.IsType<EndState>(GlobalStateManager.Peek());
                Assert.Same(GlobalStateManager.gameOverState.buttons, over.buttons);
                // Game over empties the ship list before the title shows.
                Assert.Empty(MainState.Ships);

                over.buttons[0].onButtonPress();
                Assert.Same(GlobalStateManager.titleState, GlobalStateManager.Peek());
            });
        }

        [Fact]
        public void PauseResumesThePlayOrQuitsToTheTitle()
        {
            game.Run(() =>
            {
                MainState main = StartPlay();
                GlobalStateManager.Push(new EndState(GlobalStateManager.pauseState.buttons, main, Color.Gray));
                GlobalStateManager.Peek().Update(Frame);
                // On the pause screen, button 0 resumes play and button 1 quits to the title.
                GlobalStateManager.pauseState.buttons[0].onButtonPress();
                Assert.Same(main, GlobalStateManager.Peek());

                GlobalStateManager.Push(new EndState(GlobalStateManager.pauseState.buttons, main, Color.Gray));
                GlobalStateManager.pauseState.buttons[1].onButtonPress();
                Assert.Same(GlobalStateManager.titleState, GlobalStateManager.Peek());
                Assert.Empty(MainState.Ships);
            });
        }

        [Fact]
        public void EnemiesRunTheAiThatMovesThemAndFiresEveryWeapon()
        {
            game.Run(() =>
            {
                StartPlay();
                // One turret of each kind, so a single AI tick should fire all three.
                Ship enemy = new Ship(new[] {
                    new Module(Vector2.Zero, "ship_parts/cockpit1"),
                    ShipFactory.CreateGunTurret(Vector2.Zero, 0),
                    ShipFactory.CreateRaycastGunTurret(Vector2.Zero, 0),
                    ShipFactory.CreateMissileTurret(Vector2.Zero, 0),
                    new Module(Vector2.Zero, "ship_parts/thruster1") });
                enemy.Scripting.ActivateScript(new SimpleEnemyAI(enemy));
                enemy.Position = MainState.Player.Position + new Vector2(1100, 0);
                // Clearing first means only shots from these two frames are counted.
                MainState.Projectiles.Clear();

                // The first frame must move the ship and the second must fire; the expected types
                // follow the module order.
                enemy.Update(Frame);
                Assert.NotEqual(Vector2.Zero, enemy.Physics.Velocity);
                enemy.Update(Frame);
                Assert.Equal(new[] { typeof(BulletProjectile), typeof(LaserProjectile), typeof(MissileProjectile) },
                    MainState.Projectiles.Where(p => p.SourceID == enemy.ID).Select(p => p.GetType()));
            });
        }
    }
}
