/*
 * Runs the gameplay loop over static state shared with other classes: the player ship, physics
 * world, current level and the lists of projectiles, ships and debris, all set up by the
 * constructor. Each Update advances up to ten ships nearest the player, projectiles, debris and
 * physics, then tests projectile hits, prunes dead objects, caps debris and checks for level
 * completion or player death, pushing end-screen states. Draw layers a fixed star background, then
 * camera-transformed projectiles, clouds, debris, ships and direction arrows, then particles. Swap
 * hands player control to another ship, under a frame cooldown, and pushes a camera pan.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using AAITD.Ships;
using AAITD.Graphics;
using AAITD.Physics;
using AAITD.Scripts;
using AAITD.Particles;
using AAITD.Content;
using AAITD.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using AAITD.Components;

namespace AAITD.States
{
    //Our Main Gameplay state.
    public class MainState : ScriptState
    {
        //The Player
        public static Ship Player;
        //Our physics world.
        public static PhysicsWorld world;

        //Current Level
        public static Level CurrentLevel;

        //A pointer to this class. (a little hack)
        public static MainState Current;

        /// <summary>
        /// When true, Update skips ship, projectile, debris and physics updates but still runs
        /// collision checks, cleanup, particles and the level checks.
        /// </summary>
        public static bool Pause = false;

        //A counter to stop the AI from flipping out.
        public static int counter = 0;

        //a bunch of shit
        public static SoundEffectInstance swapInstance;
        /// <summary>
        /// A static initializer, so ContentLoader.Initialize must already have run when MainState
        /// is first touched, or the loader is still null.
        /// </summary>
        public static SoundEffect swapEffect = ContentLoader.GetSound("Audio/SFX/AI_ship_swap_1");

        //lists of things, just a thing above....
        public static List<Projectile> Projectiles = new List<Projectile>();
        /// <summary>
        /// Holds the player as well as the level's ships and its target, so the player is updated,
        /// hit-tested and drawn like any other ship.
        /// </summary>
        public static List<Ship> Ships = new List<Ship>();
        /// <summary>
        /// Kept at no more than 20 entries by the trimming loop in Update.
        /// </summary>
        public static List<Module> Debris = new List<Module>();

        //Default Ctor
        public MainState()
        {
            // Lets the static Swap hand this instance to the PanTransition it pushes.
            Current = this;

            // ProjectileFactory is given the same world, so projectiles it creates live in this
            // simulation.
            world = new PhysicsWorld();
            ProjectileFactory.world = world;
            //Create the player.
            Player = ShipFactory.CreatePlayerShip();
            Player.Position = new Vector2(200, 100);
            // The camera rides along as the player's child; Swap detaches it and PanTransition
            // reattaches it to the new ship.
            Player.AddChild(Camera.Instance);
            //Add player.
            Ships.Add(Player);

            //Grabs the first level.
            CurrentLevel = LevelFactory.GenLevel();
            Util.Add(Ships, CurrentLevel.Ships);
            Ships.Add(CurrentLevel.Target);
            // Overrides the placeholder position set above once the level's spawn point is known.
            Player.Position = CurrentLevel.SpawnPoint;
            Song bgm = ContentLoader.GetSong("Audio/Music/level_8");
            MediaPlayer.Play(bgm);
        }

        //Hugeness.
        public override void Update(float elapsed)
        {
            // Escape or gamepad Start pushes a gray pause EndState holding this state, checked
            // before any of this frame's updating.
            if (Keyboard.GetState().IsKeyDown(Keys.Escape) || GamePad.GetState(PlayerIndex.One).Buttons.Start == ButtonState.Pressed)
                GlobalStateManager.Push(new EndState(GlobalStateManager.pauseState.buttons, this, Color.Gray));
            //Not paused.
            if (!Pause)
            {
                //Gets first 10 closest ships.
                foreach (Ship a in Ships.OrderBy((k) => Vector2.Distance(Player.Position, k.Position)).Take(10))
                {
                    //Update those.
                    a.Update(elapsed);
                }
                //Update all projectiles.
                Projectiles.ForEach((p) => p.Update(elapsed));
                // Debris updates even though it is not in Ships, so it bypasses the ten-nearest
                // limit.
                Debris.ForEach((d) => d.Update(elapsed));
                //Update physics.
                world.Update(elapsed);
            }
            // Counts down every frame, paused or not, and goes negative; Swap only fires at zero
            // or below and then resets it to 300, giving a 300-frame cooldown.
            counter--;

            //Projectile Management.
            foreach (Projectile p in Projectiles)
            {
                // Dead projectiles are only deregistered here; they leave the list in RemoveAll
                // after the loop, because removing inside a foreach would throw.
                if (p.IsDead)
                {
                    world.enabledObjects.Remove(p);
                }
                else
                {
                    //Gets the first 15 closest ships.
                    foreach (Ship a in Ships.OrderBy((k) => Vector2.Distance(Player.Position, k.Position)).Take(15))
                    {
                        // Receives the collision result from CheckCollision and is handed on to
                        // OnCollision. The candidate ships are the 15 nearest the player, not the
                        // projectile, so a projectile far from the player can miss ships it
                        // overlaps.
                        Vector2 res;
                        //If the ship isn't ourself, and our projectile is armed, and we intersect
                        if (a.ID != p.SourceID && p.Armed && p.CheckCollision(a, out res))
                        {
                            //Fire onCollision.
                            p.OnCollision(a, res);
                        }
                    }
                }
            }
            //Remove dead projectiles.
            Projectiles.RemoveAll((p) => p.IsDead);

            //Ship Management
            foreach (Ship k in Ships)
            {
                //Deregister.
                if (k.IsDead)
                    world.enabledObjects.Remove(k);
            }
            //Remove Dead.
            Ships.RemoveAll((s) => s.IsDead);
            // Debris that has already exploded is dropped before the size cap is applied.
            Debris.RemoveAll((d) => d.IsExploded);
            // Trims random pieces until 20 remain; with 23 pieces, three random pieces are
            // deregistered, exploded and removed.
            while (Debris.Count > 20)
            {
                int index = Util.Random.Next(Debris.Count);
                var mod = Debris[index];
                world.enabledObjects.Remove(mod);
                mod.ExplodDebris();
                Debris.RemoveAt(index);
            }
            // Particles keep animating while paused.
            ParticleManager.Update(elapsed);

            // A level ends when the target dies or when the player has swapped into the target
            // ship, since Swap makes the target the Player.
            if(CurrentLevel.Target == Player || CurrentLevel.Target.IsDead)
            {
                // The new level is generated before the clear.
                CurrentLevel = LevelFactory.GenLevel();
                // ClearShit takes the player out of Ships and the physics world, so it is added back to both.
                GlobalStateManager.ClearShit();
                Ships.Add(Player);
                world.enabledObjects.Add(Player);
                Util.Add(Ships, CurrentLevel.Ships);
                Ships.Add(CurrentLevel.Target);
                Player.Position = CurrentLevel.SpawnPoint;

                // Pushes the blue transition screen over this state once the new level is
                // populated.
                GlobalStateManager.Push(new EndState(GlobalStateManager.transitionState.buttons, this, Color.Blue));
                var fan = ContentLoader.GetSound("Audio/SFX/victory_fanfare");
                var fSound = fan.CreateInstance();
                fSound.IsLooped = false;
                // Background music is paused so the one-shot fanfare plays alone.
                MediaPlayer.Pause();
                fSound.Play();
            }

            if(Player.IsDead)
            {
                // Game over pushes a maroon EndState and clears the world afterwards.
                GlobalStateManager.Push(new EndState(GlobalStateManager.gameOverState.buttons, this, Color.Maroon));
                var fan = ContentLoader.GetSound("Audio/SFX/failure_fanfare");
                var fSound = fan.CreateInstance();
                fSound.IsLooped = false;
                MediaPlayer.Pause();
                fSound.Play();
                GlobalStateManager.ClearShit();
            }
        }

        /// <summary>
        /// Draws in three batches: screen-space background, camera-space world, then a UI batch.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            //Draw the bloody background.

            spriteBatch.Begin();
            // Drawn without the camera transform, so the star field stays fixed on screen while
            // the world scrolls.
            spriteBatch.Draw(ContentLoader.GetTexture("stars"), Vector2.Zero, Color.White);
            spriteBatch.End();

            //Now start drawing the rest of the shit.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, null, Camera.Instance.GetTransformation());

            //Draw projectiles
            Projectiles.ForEach((p) => p.Draw(spriteBatch));

            //Draw clouds
            Texture2D text = ContentLoader.GetTexture("cloud");
            // Each cloud is the cloud texture stamped at every one of its points in its colour.
            foreach(var c in CurrentLevel.clouds)
            {
                foreach(var v in c.points)
                    spriteBatch.Draw(text, v, c.color);
            }

            foreach(var m in Debris)
            {
                m.Draw(spriteBatch);
            }

            //Draw Ships.
            foreach (Ship k in Ships)
            {
                k.Draw(spriteBatch);
                // Debug text is drawn for every ship each frame.
                k.DebugDraw(spriteBatch, ContentLoader.GetFont("DebugFont"));

                //Draw an indicator if the target.
                Vector2 dire = k.Position - Player.Position;
                // Every ship away from the player gets an arrow, and the threshold skips the
                // player's own zero vector, which cannot be normalized. With the player at
                // (100,100) and a ship at (300,100), dire becomes (1,0) and a quarter-scale arrow
                // is drawn at (300,100).
                if (dire.Length() > 0.00001f)
                {
                    dire.Normalize();
                    Texture2D arrow = ContentLoader.GetTexture("arrow");
                    spriteBatch.Draw(arrow, Player.Position + dire * 200, null, Color.White, Util.Polar(dire), new Vector2(arrow.Width / 2, arrow.Height / 2), 0.25f, SpriteEffects.None, 0);
                }
            }

            spriteBatch.End();
            // Called after End, outside the camera batch.
            ParticleManager.Draw(spriteBatch);
            //UI
            spriteBatch.Begin();
            spriteBatch.End();
        }

        /// <summary>
        /// Swaps only when the cooldown has expired and the ships are under 1300 units apart;
        /// otherwise nothing happens.
        /// </summary>
        public static void Swap(Ship current, Ship other)
        {
            if (counter <= 0 && Vector2.Distance(current.Position, other.Position) < 1300)
            {
                swapInstance = swapEffect.CreateInstance();
                swapInstance.Volume = 0.5f;
                swapInstance.Play();
                // The same controller instance moves from the old ship to the new one rather than
                // a new one being made.
                PlayerControllerComponent comp = (PlayerControllerComponent)current.GetComponent("PlayerController");
                PlayerControllerComponent.target = null;
                current.RemoveComponent("PlayerController");
                other.SetComponent("PlayerController", comp);
                comp.State = PlayerControllerComponent.PlayerMovementState.Moving;
                // Both ships' scripts are wiped so the new player ship loses its AI and the old
                // one can be given fresh AI below.
                other.Scripting.Wipe();
                current.Scripting.Wipe();
                current.RemoveChild(Camera.Instance);
                current.Physics.Dynamic = true;
                current.Physics.Dynamic = false;
                Player = other;
                // Starts the 300-frame cooldown that Update counts down.
                counter = 300;
                current.Scripting.ActivateScript(new SimpleEnemyAI(current));
                // The camera stays detached until PanTransition finishes panning and attaches it
                // to the new ship.
                GlobalStateManager.Push(new PanTransition(Current, current, other));
            }
        }
    }
}
