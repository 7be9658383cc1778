/*
 * Turns keyboard, mouse or first-gamepad input into thrust and torque on the owning ship's
 * physics, and plays looping thruster sounds that fade in and out. It also picks a target ship by
 * ray cast, fires the ship's modules, and draws a tracker beam and reticle toward the target.
 * Update runs once per frame: it reads input, damps motion, runs a Stopped/Moving state machine,
 * then aims and fires. The chosen target is kept in a static WeakReference shared by every
 * instance, and Draw reads it. A connected pad replaces the keyboard for movement, and while a pad
 * is connected the mouse ray no longer updates the target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using AAITD.Ships;
using AAITD.Physics;
using AAITD.Content;
using AAITD.Graphics;
using AAITD.States;
using AAITD.Scripting;

namespace AAITD.Components
{
    public class PlayerControllerComponent : ObjectComponent
    {
        /// <summary>
        /// Sounds load when the component is constructed, through the field initializers. The three
        /// instances below are created lazily and set back to null after Dispose, so null means no
        /// instance exists.
        /// </summary>
        SoundEffect rocketNoise = ContentLoader.GetSound("Audio/SFX/thruster_rocket_1");
        SoundEffect maneuveringNoise = ContentLoader.GetSound("Audio/SFX/thruster_rocket_3");
        SoundEffect shootEffect = ContentLoader.GetSound("Audio/SFX/laser_gun_fire_1");

        SoundEffectInstance thrusterInstance = null;
        SoundEffectInstance maneuveringInstance = null;
        SoundEffectInstance shotInstance = null;

        public enum PlayerMovementState
        {
            Stopped,
            Moving,
            Targeted,
            Orbiting
        }

        /// <summary>
        /// Update's switch handles Stopped and Moving. Any movement input flips the state to
        /// Moving, and it returns to Stopped once all movement input is released.
        /// </summary>
        public PlayerMovementState State = PlayerMovementState.Stopped;

        /// <summary>
        /// At the start of each Update the current state is shifted into the previous one. Both
        /// start from the same snapshot.
        /// </summary>
        KeyboardState currentState = Keyboard.GetState();
        KeyboardState previousState = Keyboard.GetState();

        GamePadState currentPadState = new GamePadState();
        GamePadState previousPadState = new GamePadState();

        /// <summary>
        /// These amounts are added to Physics.Accelleration each frame a key is held, along the
        /// ship's own axes. Boost doubles the forward amount.
        /// </summary>
        float accellerationFactor = 15.0f;
        float accellerationBoostFactor = 30.0f;
        float torqueAccelleration = 0.1f;

        /// <summary>
        /// The caps are handed to Physics rather than enforced here. speedCap applies normally,
        /// boostCap while boosting, and rotationCap is set in OnAdd.
        /// </summary>
        float speedCap = 150.0f;
        float boostCap = 300.0f;
        float rotationCap = 0.8f;

        /// <summary>
        /// The field is static, so every controller shares one target. It is weak, so a removed
        /// ship can still be collected, and Draw uses it only while IsAlive. A WeakReference made
        /// from null reports IsAlive false, so a missed ray cast hides the tracker.
        /// </summary>
        public static WeakReference target;

        MouseState mouse;
        Vector2 rot = new Vector2();

        /// <summary>
        /// trackerCount is the beam's source-rectangle X offset and cycles downward as Draw runs.
        /// retRotator is the reticle angle in radians.
        /// </summary>
        int trackerCount = 150;
        float retRotator = 0;

        /// <summary>
        /// Boost fuel gains 1 per frame up to 1000 and loses 10 per boosted frame. A full tank
        /// gives about 111 boosted frames: 990 after the first frame, then a net loss of 9 per
        /// frame.
        /// </summary>
        int boostcount = 1000;
        float maxBoosterVolume = 0.8f;

        /// <summary>
        /// Set while Q, E or left-stick turning keeps the maneuvering sound alive in Moving. When
        /// braking is released, that sound is only lowered if this flag is set.
        /// </summary>
        bool isManeuvering = false;


        public override void Update(float elapsed)
        {
            if (boostcount < 1000)
                boostcount++;

            previousState = currentState;
            currentState = Keyboard.GetState();

            previousPadState = currentPadState;
            currentPadState = GamePad.GetState(PlayerIndex.One);
            
            // This damping runs every frame before input is read. With no input, velocity falls to
            // about 37% after 100 frames (0.99^100). Stopped damps again, giving 0.99 × 0.99 per
            // frame.
            Physics.Accelleration *= 0.99f;
            Physics.Velocity *= 0.99f;
            Physics.AngularAccelleration *= 0.99f;
            Physics.AngularVelocity *= 0.99f;

            if (currentState.IsKeyDown(Keys.LeftControl)) // Start braking.
            {
                if (maneuveringInstance != null)
                    maneuveringInstance.Volume = 1; // Start the maneuvering noise loudly.
                else
                {
                    maneuveringInstance = maneuveringNoise.CreateInstance();
                    maneuveringInstance.Volume = 0.65f;
                    maneuveringInstance.IsLooped = true;
                    maneuveringInstance.Play();
                }

                // Braking stacks on the base damping, so velocity shrinks by about 0.94 per frame
                // (0.99 × 0.95) while Left Control is held, in either state.
                Physics.Accelleration *= 0.95f;
                Physics.Velocity *= 0.95f;
            }
            else
            {
                if (maneuveringInstance != null && isManeuvering)
                    maneuveringInstance.Volume = 0.1f; // Lowers the maneuvering noise.
            }

            switch (State)
            {
                case PlayerMovementState.Stopped:
                    // Each Stopped frame multiplies the thruster volume by 0.8 and releases the
                    // instance once it drops below 0.01. From the normal 0.35 that takes 16
                    // frames; from the boost volume of 0.8 it takes 20.
                    if (thrusterInstance != null)
                    {
                        thrusterInstance.Volume *= 0.8f; // Go to hell
                        if (thrusterInstance.Volume < 0.01f)
                        {
                            thrusterInstance.Stop();
                            thrusterInstance.Dispose();
                            thrusterInstance = null;
                        }
                    }

                    if (maneuveringInstance != null)
                    {
                        maneuveringInstance.Volume *= 0.8f; // Go to hell sound addicts
                        if (maneuveringInstance.Volume < 0.01f)
                        {
                            maneuveringInstance.Stop();
                            maneuveringInstance.Dispose();
                            maneuveringInstance = null;
                        }
                    }

                    Physics.Accelleration *= 0.95f;
                    Physics.Velocity *= 0.99f;
                    Physics.AngularAccelleration *= 0.99f;
                    Physics.AngularVelocity *= 0.99f;

                    // Stopped applies no thrust itself, so movement input detected here only takes
                    // effect from the next frame, in Moving.
                    if (!currentPadState.IsConnected)
                    {
                        if (currentState.IsKeyDown(Keys.W) || currentState.IsKeyDown(Keys.A) ||
                            currentState.IsKeyDown(Keys.S) || currentState.IsKeyDown(Keys.D) ||
                            currentState.IsKeyDown(Keys.Q) || currentState.IsKeyDown(Keys.E))
                            State = PlayerMovementState.Moving;
                    }
                    else
                    {
                        if (currentPadState.ThumbSticks.Left.X > 0.2 || currentPadState.ThumbSticks.Left.X < -0.2 ||
                            currentPadState.ThumbSticks.Left.Y > 0.2 || currentPadState.ThumbSticks.Left.Y < -0.2 ||
                            currentPadState.ThumbSticks.Right.X > 0.2 || currentPadState.ThumbSticks.Right.X < -0.2 ||
                            currentPadState.ThumbSticks.Right.Y > 0.2 || currentPadState.ThumbSticks.Right.Y < -0.2 ||
                            currentPadState.IsButtonDown(Buttons.LeftShoulder) || currentPadState.IsButtonDown(Buttons.RightShoulder) || 
                            currentPadState.IsButtonDown(Buttons.A) || currentPadState.IsButtonDown(Buttons.B))
                            State = PlayerMovementState.Moving;
                    }
                    break;
                case PlayerMovementState.Moving:
                    {

                        if (thrusterInstance == null) // Start the thruster noise softly, it fades in.
                        {
                            thrusterInstance = rocketNoise.CreateInstance();
                            thrusterInstance.IsLooped = true;
                            thrusterInstance.Volume = 0.35f;
                            thrusterInstance.Play();
                        }
                        else // Make the thruster noise less soft.
                        {
                            // The volume grows 10% per frame but is clamped at 0.35, which is also
                            // its starting value. Outside boost it therefore stays at 0.35.
                            thrusterInstance.Volume = Math.Min(thrusterInstance.Volume * 1.1f, 0.35f);
                        }

                        if ((!currentPadState.IsConnected && currentState.IsKeyDown(Keys.Q)) || currentState.IsKeyDown(Keys.E) || currentPadState.ThumbSticks.Left.X != 0)
                        {
                            if (maneuveringInstance == null) // Start the maneuvering noise softly, it fades in.
                            {
                                maneuveringInstance = maneuveringNoise.CreateInstance();
                                maneuveringInstance.IsLooped = true;
                                maneuveringInstance.Volume = 0.1f;
                                maneuveringInstance.Play();
                                isManeuvering = true;
                            }
                            else // Make the maneuvering noise less soft.
                            {
                                isManeuvering = true;
                                maneuveringInstance.Volume = Math.Min(maneuveringInstance.Volume * 1.1f, 0.1f);
                            }
                        }
                        else
                        {
                            if (maneuveringInstance != null)
                            {
                                isManeuvering = false;
                                maneuveringInstance.Volume *= 0.8f; // Go to hell
                                // The release threshold here is 0.05, higher than the 0.01 used in
                                // Stopped. From 0.1 the sound stops after 4 frames, since 0.1 ×
                                // 0.8^4 ≈ 0.041.
                                if (maneuveringInstance.Volume < 0.05f)
                                {
                                    maneuveringInstance.Stop();
                                    maneuveringInstance.Dispose();
                                    maneuveringInstance = null;
                                }
                            }
                        }

                        if (!currentPadState.IsConnected) // Keyboard / mouse.
                        {
                            if (currentState.IsKeyUp(Keys.W) && currentState.IsKeyUp(Keys.A) &&
                            currentState.IsKeyUp(Keys.S) && currentState.IsKeyUp(Keys.D) &&
                            currentState.IsKeyUp(Keys.Q) && currentState.IsKeyUp(Keys.E))
                                State = PlayerMovementState.Stopped;
                            // The normal cap holds unless boost raises it below.
                            Physics.SpeedCap = speedCap;
                            if (currentState.IsKeyDown(Keys.W))
                            {
                                if (currentState.IsKeyDown(Keys.LeftShift) && boostcount > 0)
                                {
                                    Physics.SpeedCap = boostCap;
                                    // Transforming (0,-1) by the ship's Z rotation gives its
                                    // forward direction in Y-down screen space; at rotation 0 that
                                    // is straight up. S uses (0,1), and A and D use (-1,0) and
                                    // (1,0) for reverse thrust and strafing.
                                    Physics.Accelleration += Vector2.Transform(new Vector2(0, -1), Matrix.CreateRotationZ(Physics.Rotation)) * accellerationBoostFactor;
                                    // The fuel test runs before the subtraction, so low fuel can
                                    // go negative: 5 becomes 6 after the refill, then -4. It then
                                    // refills by 1 per frame.
                                    boostcount -= 10;
                                    thrusterInstance.Volume = 0.8f;
                                }
                                else
                                {
                                    Physics.Accelleration += Vector2.Transform(new Vector2(0, -1), Matrix.CreateRotationZ(Physics.Rotation)) * accellerationFactor;
                                    thrusterInstance.Volume = 0.35f;
                                }
                            }
                            else if (currentState.IsKeyDown(Keys.S))
                            {
                                Physics.Accelleration += Vector2.Transform(new Vector2(0, 1), Matrix.CreateRotationZ(Physics.Rotation)) * accellerationFactor;
                            }
                            if (currentState.IsKeyDown(Keys.A))
                            {
                                Physics.Accelleration += Vector2.Transform(new Vector2(-1, 0), Matrix.CreateRotationZ(Physics.Rotation)) * accellerationFactor;
                            }
                            else if (currentState.IsKeyDown(Keys.D))
                            {
                                Physics.Accelleration += Vector2.Transform(new Vector2(1, 0), Matrix.CreateRotationZ(Physics.Rotation)) * accellerationFactor;
                            }
                            if (currentState.IsKeyDown(Keys.Q))
                            {
                                // Torque accumulates each frame Q or E is held. With neither key
                                // down, angular motion gets a second 0.99 damping on top of the
                                // base one.
                                Physics.AngularAccelleration -= torqueAccelleration;
                            }
                            else if (currentState.IsKeyDown(Keys.E))
                            {
                                Physics.AngularAccelleration += torqueAccelleration;
                            }
                            else
                            {
                                Physics.AngularAccelleration *= 0.99f;
                                Physics.AngularVelocity *= 0.99f;
                            }
                        }
                        else // Joy Pad.
                        {
                            // The pad leaves Moving only when both sticks sit inside the ±0.2 dead
                            // zone and none of the four buttons is down, mirroring the entry test
                            // in Stopped.
                            if (currentPadState.ThumbSticks.Left.X < 0.2f && currentPadState.ThumbSticks.Left.X > -0.2f &&
                            currentPadState.ThumbSticks.Left.Y < 0.2f && currentPadState.ThumbSticks.Left.Y > -0.2f &&
                            currentPadState.ThumbSticks.Right.X < 0.2f && currentPadState.ThumbSticks.Right.X > -0.2f &&
                            currentPadState.ThumbSticks.Right.Y < 0.2f && currentPadState.ThumbSticks.Right.Y > -0.2f &&
                            !currentPadState.IsButtonDown(Buttons.LeftShoulder) && !currentPadState.IsButtonDown(Buttons.RightShoulder) &&
                            !currentPadState.IsButtonDown(Buttons.A) && !currentPadState.IsButtonDown(Buttons.B))
                                State = PlayerMovementState.Stopped;

                            // The shoulders strafe at full strength. Left stick Y is negated
                            // because stick-up is positive while the ship's forward is -Y. Left
                            // stick X scales the torque.
                            Vector2 dir = Vector2.Zero;

                            if (currentPadState.IsButtonDown(Buttons.LeftShoulder))
                                dir.X = -1;
                            else if (currentPadState.IsButtonDown(Buttons.RightShoulder))
                                dir.X = 1;

                            dir.Y = -currentPadState.ThumbSticks.Left.Y;

                            Physics.Accelleration += Vector2.Transform(dir, Matrix.CreateRotationZ(Physics.Rotation)) * accellerationFactor;
                            Physics.Accelleration += Vector2.Transform(dir, Matrix.CreateRotationZ(Physics.Rotation)) * accellerationFactor;
                            Physics.AngularAccelleration += torqueAccelleration * currentPadState.ThumbSticks.Left.X;

                            if (currentPadState.ThumbSticks.Left.X < 0.2 && currentPadState.ThumbSticks.Left.X > -0.2)
                            {
                                Physics.AngularAccelleration *= 0.99f;
                                Physics.AngularVelocity *= 0.99f;
                            }
                        }
                        break;
                    }
            }

            mouse = Mouse.GetState();

            Ship target;

            // The stick retargets only when pushed past 0.9 of its range, so light or resting
            // stick input keeps the current target. Stick Y is flipped into screen space.
            if (currentPadState.ThumbSticks.Right.Length() > 0.9f)
            {
                Vector3 direction = Util.ToVector3(currentPadState.ThumbSticks.Right);
                direction.Normalize();
                direction.Y *= -1;
                // The local target hides the static field, hence the qualified name. The player's
                // own ship is filtered out, so the ray, which starts at its position, cannot pick
                // it.
                target = this.RayCast(MainState.Ships.Where(s => !s.Equals(MainState.Player)), new Ray(Util.ToVector3(Physics.Position), direction), 1200);
                PlayerControllerComponent.target = new WeakReference(target);
            }

            // Deproject turns the cursor's screen pixels into world coordinates. After the sign
            // flip, rot is a unit vector from the ship toward the cursor.
            rot = Physics.Position - Camera.Instance.Deproject(new Vector2(mouse.X, mouse.Y));
            rot.Normalize();
            rot *= -1; // Because our game's origin isn't in the top left corner.

            // The mouse ray runs every frame only while no pad is connected, so it does not
            // overwrite the stick's target.
            if (!currentPadState.IsConnected)
            {
                target = this.RayCast(MainState.Ships.Where(s => !s.Equals(MainState.Player)), new Ray(Util.ToVector3(Physics.Position), Util.ToVector3(rot)), 1200);
                PlayerControllerComponent.target = new WeakReference(target);
            }

            // Fires on the left mouse button or the right trigger past 0.95. In both cases the aim
            // point is the cursor's world position.
            if (mouse.LeftButton == ButtonState.Pressed || currentPadState.Triggers.Right > 0.95f)
            {
                Vector2 mm = new Vector2(mouse.X, mouse.Y);
                mm = Camera.Instance.Deproject(mm);
                Ship s = Container as Ship;
                foreach (Module m in s.Modules)
                {
                    // Cooldowns only count down while fire is held. Starting from 0, a module with
                    // Cooldown 10 fires on frames 1, 11, 21 and so on of a held press.
                    if (m.currentCooldown <= 0)
                    {
                        m.currentCooldown = m.Cooldown;
                        if (m.Activate != null)
                            m.Activate(m, mm);
                    }
                    m.currentCooldown--;
                }

                // Only one shot sound plays at a time; once it finishes the instance is disposed
                // and cleared, and the next held frame starts a new one.
                if (shotInstance == null)
                {
                    shotInstance = shootEffect.CreateInstance();
                    shotInstance.Volume = 0.08f;
                    shotInstance.Play();
                }
                else if (shotInstance.State == SoundState.Stopped)
                {
                    shotInstance.Dispose();
                    shotInstance = null;
                }
            }
            base.Update(elapsed);
        }

        /// <summary>
        /// Returns the nearest ship whose bounding circle the ray hits within limit, or null;
        /// ships are circles at Z=0 so the 3D Ray test works in the plane.
        /// </summary>
        public Ship RayCast(IEnumerable<Ship> ships, Ray ray, float limit)
        {
            Ship returnShip = null;
            float minDistance = float.MaxValue;
            foreach (Ship s in ships)
            {
                BoundingSphere bs = new BoundingSphere(new Vector3(s.Physics.Position, 0), s.Physics.BoundingRadius);
                // Intersects gives the distance along the ray, or null on a miss. The comparison
                // with limit is in world units because both callers normalize the direction first.
                float? dist = ray.Intersects(bs);
                if (dist.HasValue)
                {
                    // The strict less-than keeps the nearest hit, and on equal distances the ship
                    // enumerated first wins.
                    if (dist.Value < minDistance && dist.Value < limit)
                    {
                        minDistance = dist.Value;
                        returnShip = s;
                    }
                }
            }

            return returnShip;
        }

        public override void OnAdd(Objects.Object2D container)
        {
            base.OnAdd(container);
            container.Physics.Dynamic = false;

            // These are the normal caps set when the component is attached. Keyboard Moving frames
            // reset SpeedCap every frame, so boost's higher cap lasts only while boosting.
            Physics.SpeedCap = speedCap;
            Physics.AngularVelocityCap = rotationCap;
        }

        public override void Draw(SpriteBatch batch)
        {
            // The tracker is skipped while GlobalStateManager.Peek returns an EndState.
            if (target != null && target.IsAlive && !(GlobalStateManager.Peek() is EndState))
            {
                Ship enemy = (Ship)target.Target;
                Vector2 diff = (enemy.Position - Physics.Position);
                // The wrap happens before the decrement, so the source X used below cycles from
                // 149 down to -1.
                if (trackerCount < 0)
                    trackerCount = 150;

                trackerCount--;
                retRotator += 0.025f;
                
                
                if (enemy.CurrentHitPoints > 0) // Don't draw the tracker when the enemy is dead!
                {
                    // The source rectangle is as wide as the distance to the enemy and shifted by
                    // trackerCount, so the image slides along the beam. The origin at the middle
                    // of the left edge anchors the beam at the player, and Atan2 points it at the
                    // enemy.
                    batch.Draw(ContentLoader.GetTexture("glowy_piss"), Physics.Position, new Rectangle(trackerCount, 0, (int)Vector2.Distance(this.Physics.Position, enemy.Position), 50), Color.White, (float)Math.Atan2(diff.Y, diff.X), new Vector2(0, ContentLoader.GetTexture("glowy_piss").Height / 2), 1, SpriteEffects.None, 1);
                    // The reticle is centred on the enemy and turns 0.025 rad per drawn frame.
                    batch.Draw(ContentLoader.GetTexture("pewpew"), new Vector2(enemy.Position.X, enemy.Position.Y), null, Color.White, retRotator, new Vector2(ContentLoader.GetTexture("pewpew").Width / 2, ContentLoader.GetTexture("pewpew").Height / 2), 1, SpriteEffects.None, 1);
                }
            }
        }
    }
}
