using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Xunit;
using AAITD.Components;
using AAITD.Content;
using AAITD.Graphics;
using AAITD.Particles;
using AAITD.Physics;
using AAITD.Scripting;
using AAITD.States;

namespace AAITD.Tests
{
    /// <summary>
    /// Tests in the Game collection share one GameFixture and never run in parallel with each
    /// other.
    /// </summary>
    [Collection("Game")]
    public class EngineTests
    {
        readonly GameFixture game;
        public EngineTests(GameFixture game) { this.game = game; }

        [Fact]
        public void TheIntroWaits210UpdatesThenFadesAndItsButtonStartsPlay()
        {
            game.Run(() =>
            {
                var intro = new ExpositionState("IntroTest", GlobalStateManager.introState.buttons);
                // fadeColor is private, so it is read by reflection; renaming that field breaks
                // this test.
                Color Fade() => (Color)typeof(ExpositionState).GetField("fadeColor", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(intro);
                // The colour stays white through 210 updates of 1/60 s; the 211th is the first
                // fade step and lowers alpha from 255 to 254.
                for (int i = 0; i < 210; i++)
                    intro.Update(1 / 60f);
                Assert.Equal(Color.White, Fade());
                intro.Update(1 / 60f);
                Assert.Equal(254, Fade().A);

                // Popping to the title first means the press pushes MainState onto a known stack;
                // the final pop leaves it clean for the other tests.
                GlobalStateManager.PopToTitle();
                intro.buttons[0].onButtonPress();
                Assert.IsType<MainState>(GlobalStateManager.Peek());
                GlobalStateManager.PopToTitle();
            });
        }

        class Steps : Script
        {
            public string Name;
            public Func<IEnumerable<ScriptResponse>> Body;
            public override Metadata GetMetadata { get { return new Metadata { Name = Name }; } }
            public override IEnumerable<ScriptResponse> Execute() { return Body(); }
        }

        [Fact]
        public void ScriptComponentStepsScriptsThroughWaitsAndActionsByName()
        {
            var log = new List<string>();
            var runner = new ScriptComponent();
            runner.Wipe();
            var other = new Steps { Name = "other" };
            other.Body = () => Loop("other");
            var swapped = new Steps { Name = "swapped" };
            swapped.Body = () => Loop("swapped");
            var main = new Steps { Name = "main" };
            main.Body = Main;
            // other and swapped are activated and then deactivated at once, so main can name them
            // but they don't run until it does.
            runner.ActivateScript(other);
            runner.DeactivateScript(other);
            runner.ActivateScript(swapped);
            runner.DeactivateScript(swapped);
            runner.ActivateScript(main);

            IEnumerable<ScriptResponse> Loop(string name)
            {
                while (true) { log.Add(name); yield return null; }
            }
            IEnumerable<ScriptResponse> Main()
            {
                log.Add("start");
                yield return new WaitFrames(2);
                log.Add("frames");
                yield return new WaitSeconds(0.45f);
                log.Add("seconds");
                yield return Script.Activate("other");
                yield return new WaitFrames(2);
                yield return Script.Pause("other");
                yield return Script.Swap("swapped");
            }

            // The first update runs main up to its first wait.
            runner.Update(0.1f);
            Assert.Equal(new[] { "start" }, log);
            // WaitFrames(2) holds main for two more updates before it logs frames.
            runner.Update(0.1f);
            runner.Update(0.1f);
            Assert.Equal(new[] { "start", "frames" }, log);
            // Five updates of 0.1 s cover the 0.45 s wait.
            for (int i = 0; i < 5; i++)
                runner.Update(0.1f);
            Assert.Equal(new[] { "start", "frames", "seconds" }, log);
            for (int i = 0; i < 6; i++)
                runner.Update(0.1f);
            // The other script runs until it is paused, then the swap leaves only "swapped".
            Assert.Equal(new[] { "start", "frames", "seconds", "other", "other", "swapped", "swapped" }, log);

            // A script that swaps to itself starts again on the next update.
            var again = new Steps { Name = "again" };
            again.Body = () => Again();
            IEnumerable<ScriptResponse> Again()
            {
                log.Add("again");
                yield return Script.Swap("again");
            }
            runner.ActivateScript(again);
            runner.Update(0.1f);
            runner.Update(0.1f);
            Assert.Equal(2, log.Count(l => l == "again"));
        }

        [Fact]
        public void ALambdaScriptRunsItsStepsOnceActivated()
        {
            var log = new List<string>();
            IEnumerable<ScriptResponse> Body()
            {
                log.Add("first");
                yield return new WaitFrames(1);
                log.Add("second");
            }
            var runner = new ScriptComponent();
            runner.Wipe();
            runner.ActivateScript(new LambdaScript(Body));

            // The first update logs first and waits one frame; the second resumes and logs second.
            runner.Update(0.1f);
            runner.Update(0.1f);
            Assert.Equal(new[] { "first", "second" }, log);
        }

        [Fact]
        public void ContentLoadsByNameAndAfterDispose()
        {
            game.Run(() =>
            {
                Assert.Equal(1280, ContentLoader.GetTexture("titlescreen").Width);
                Assert.IsType<SoundEffect>(ContentLoader.GetSound("Audio/SFX/victory_fanfare"));
                Assert.IsType<Song>(ContentLoader.GetSong("Audio/Music/level_8"));
                Assert.True(ContentLoader.GetFont("DebugFont").MeasureString("Start Game").X > 0);
                GraphicsInfo info = ContentLoader.GetGraphicsInfo("arrow");
                Assert.Equal(new Vector2(32, 16), info.origin);

                // After Dispose, GetTexture still returns a texture that is not disposed, and an
                // unknown name throws ContentLoadException.
                ContentLoader.Dispose();
                Assert.False(ContentLoader.GetTexture("arrow").IsDisposed);
                Assert.Throws<Microsoft.Xna.Framework.Content.ContentLoadException>(() => ContentLoader.GetTexture("nothing"));
            });
        }

        [Fact]
        public void AnImageLoadsThroughItsMetadataAsset()
        {
            game.Run(() =>
            {
                GraphicsInfo info = ContentLoader.GetImageWithMetadata("arrow_meta");
                // The same instance shows that the metadata asset reuses the loaded arrow texture
                // rather than a copy.
                Assert.Same(ContentLoader.GetTexture("arrow"), info.texture);
                Assert.Equal("Arrow", info.textureName);
                Assert.Equal(new Vector2(16, 16), info.origin);
                Assert.Equal(new Point(32, 32), info.frameSize);
                Assert.Equal(DrawMode.FrameIndicies, info.drawMode);
            });
        }

        [Fact]
        public void AnEmittersBurstRunsThroughItsSystemAndAgesOut()
        {
            game.Run(() =>
            {
                ParticleSystem sparks = ParticleManager.SparkSystem;
                // Clearing first makes the count below the burst alone.
                sparks.Particles.Clear();
                ParticleManager.GenericSparkEmitter.EmitToSystem(3f, Vector2.UnitX, 3f, new Vector2(10, 10));
                // An amount of 3 gives exactly three particles at once.
                Assert.Equal(3, sparks.Particles.Count);
                Particle p = sparks.Particles[0];
                Vector2 start = p.Position;

                sparks.Update(1 / 60f);
                Assert.NotEqual(start, p.Position);
                Assert.Equal(Color.Yellow, p.Color);
                sparks.Update(1 / 60f);
                Assert.Equal(Color.Lerp(Color.Yellow, Color.OrangeRed, 0.1f), p.Color);
                int deaths = 0;
                // The handler is removed after the loop so it doesn't outlive this test on the
                // shared system.
                ParticleDeathHandler died = (dead, system, data) => deaths++;
                sparks.OnParticleDeath.Add(died);
                // Twenty updates in all are enough for all three sparks to die.
                for (int i = 2; i < 20; i++)
                    sparks.Update(1 / 60f);
                sparks.OnParticleDeath.Remove(died);
                Assert.Empty(sparks.Particles);
                Assert.Equal(3, deaths);
            });
        }

        [Fact]
        public void RandomUnitVectorsPointAllAroundTheCircle()
        {
            // With 200 draws, missing either half of the circle is all but impossible.
            var directions = Enumerable.Range(0, 200).Select(i => Util.RandomUnitVector()).ToList();
            Assert.Contains(directions, d => d.Y < 0);
            Assert.Contains(directions, d => d.Y > 0);
        }

        [Fact]
        public void WeatherSwitchesItsEmitterToTheChosenWeather()
        {
            Weather.Initialize();
            // The settings are compared by reference, so switching to Ash must install a new
            // settings object.
            EmitterSettings snow = Weather.UpperEmitter.EmitterSettings;
            Weather.SetWeather(1, WeatherType.Ash);
            Assert.NotSame(snow, Weather.UpperEmitter.EmitterSettings);
        }

        [Fact]
        public void GradientBlendsBetweenItsStepsAndClampsAtTheEnds()
        {
            var g = new Gradient(Color.Black, Color.White, Color.Red);
            // Positions below 0 and above 1 clamp to the first and last colours.
            Assert.Equal(Color.Black, g[-1]);
            Assert.Equal(Color.Red, g[2]);
            // Three colours split the range into two halves: 0.25 is halfway from black to white,
            // and 0.75 halfway from white to red.
            Assert.Equal(Color.Lerp(Color.Black, Color.White, 0.5f), g[0.25f]);
            Assert.Equal(Color.Lerp(Color.White, Color.Red, 0.5f), g[0.75f]);
        }

        [Fact]
        public void TransformsChainToChildrenAndTheCameraDeprojectsTheScreen()
        {
            var parent = new TransformationComponent(new Vector2(100, 0), MathHelper.PiOver2);
            var child = new TransformationComponent(new Vector2(10, 0), 0.5f, parent);
            // A quarter turn of the parent takes the offset (10, 0) to (0, 10), which is added to
            // (100, 0).
            Assert.Equal(100, child.GlobalPosition.X, 3);
            Assert.Equal(10, child.GlobalPosition.Y, 3);
            Assert.Equal(MathHelper.PiOver2 + 0.5f, child.GlobalRotation, 3);
            // With parent rotation disabled the child keeps only its own 0.5; recalculating the
            // parent passes the change down.
            child.DisableParentRotation = true;
            parent.Recalculate();
            Assert.Equal(0.5f, child.GlobalRotation, 3);
            // A NaN position is rejected with a plain Exception.
            Assert.Throws<Exception>(() => child.RelativePosition = new Vector2(float.NaN, 0));
            var scaled = new TransformationComponent(new Vector2(0, 10), 0, new TransformationComponent(Vector2.Zero, MathHelper.PiOver2, new Vector2(2, 3)));
            // Scale comes before rotation: (0, 10) scaled by (2, 3) is (0, 30), and a quarter turn
            // takes that to (-30, 0).
            Assert.Equal(-30, scaled.GlobalPosition.X, 3);

            // A quarter turn takes UnitX to UnitY.
            Vector2 turned = Matrix2.CreateRotation(MathHelper.PiOver2) * Vector2.UnitX;
            Assert.Equal(0, turned.X, 3);
            Assert.Equal(1, turned.Y, 3);

            game.Run(() =>
            {
                Vector2 at = Camera.Instance.Position;
                // The centre (640, 360) of the 1280x720 view is the camera position, and 100
                // pixels down is 200 world units.
                Assert.Equal(at.X, Camera.Instance.Deproject(new Vector2(640, 360)).X, 2);
                Assert.Equal(at.Y + 200, Camera.Instance.Deproject(new Vector2(640, 460)).Y, 2);
            });
        }

        [Fact]
        public void PhysicsCapsSpeedAndSpinAndCollidesOnlyWithItsSpheres()
        {
            var body = new AAITD.Objects.Object2D();
            body.Physics = new PhysicsComponent(new PhysicsWorld()) { BoundingRadius = 50, EnableCompositeCollider = true };
            // A speed of 5000 is capped to 1000 in the same direction: (3000, 4000) becomes (600,
            // 800).
            body.Physics.Velocity = new Vector2(3000, 4000);
            body.Physics.AngularVelocity = -2;
            body.Update(1);
            Assert.Equal(600, body.Physics.Velocity.X, 2);
            Assert.Equal(800, body.Physics.Velocity.Y, 2);
            // Spin is capped at 1.5 in size and keeps its sign.
            Assert.Equal(-1.5f, body.Physics.AngularVelocity);
            // Motion uses the capped velocity, so one second moves Y by 800.
            Assert.Equal(800, body.Position.Y, 2);

            Vector2 point;
            var near = new BoundingSphere(new Vector3(620, 800, 0), 5);
            // With the composite collider on but no spheres yet, nothing is hit, even inside
            // BoundingRadius.
            Assert.False(body.Physics.Collide(near, out point));
            body.Physics.RelativeCompCollider.Add(new BoundingSphere(Vector3.Zero, 20));
            // An update of 0 moves nothing, but the new sphere is only seen by Collide after it.
            body.Update(0);
            Assert.True(body.Physics.Collide(near, out point));
            Assert.Equal(610, point.X, 2);
            // The ray from x = 500 meets the sphere's near edge at 580, 80 along, so a range of 50
            // falls short.
            Assert.True(body.Physics.Collide(new Ray(new Vector3(500, 800, 0), Vector3.UnitX), 100, out point));
            Assert.Equal(580, point.X, 2);
            Assert.False(body.Physics.Collide(new Ray(new Vector3(500, 800, 0), Vector3.UnitX), 50, out point));

            // A child moves by its own velocity in the world, wherever its parent stands and faces.
            var parent = new AAITD.Objects.Object2D { Position = new Vector2(100, 0), Rotation = MathHelper.PiOver2 };
            var child = new AAITD.Objects.Object2D();
            parent.AddChild(child);
            child.Physics = new PhysicsComponent(new PhysicsWorld()) { Velocity = new Vector2(10, 0), AngularVelocity = 0.5f };
            // Velocity (10, 0) moves the child 10 along world X even though the parent is turned a
            // quarter; the spin still adds to the parent's rotation.
            child.Update(1);
            Assert.Equal(110, child.Position.X, 3);
            Assert.Equal(0, child.Position.Y, 3);
            Assert.Equal(MathHelper.PiOver2 + 0.5f, child.Rotation, 3);
        }
    }
}
