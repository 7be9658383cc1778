/*
 * Keeps the previous and current keyboard, first-gamepad and mouse snapshots, so callers can spot
 * presses and releases by comparing old with new. Each Update also calls MainState.Swap with the
 * player and the targeted ship while the left trigger is nearly full or the right mouse button is
 * held.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using AAITD.States;
using AAITD.Components;
using AAITD.Ships;

namespace AAITD
{
    public static class Input
    {        
        public static KeyboardState oldKeyState;
        public static KeyboardState newKeyState;

        public static GamePadState oldPadState;
        public static GamePadState newPadState;

        public static MouseState oldMouseState;
        public static MouseState newMouseState;

        public static void Update()
        {
            // Old takes new before the fresh read, so Update must run once per frame for the pairs
            // to span exactly one frame.
            oldKeyState = newKeyState;
            newKeyState = Keyboard.GetState();
            oldPadState = newPadState;
            newPadState = GamePad.GetState(PlayerIndex.One);
            oldMouseState = newMouseState;
            newMouseState = Mouse.GetState();

            // Fires on every update while held, not only on the press, and only when a live target
            // exists.
            if (newPadState.Triggers.Left >= .95f || newMouseState.RightButton == ButtonState.Pressed)
                if (PlayerControllerComponent.target != null && PlayerControllerComponent.target.IsAlive)
                    MainState.Swap(MainState.Player,
                        (Ship)PlayerControllerComponent.target.Target);
        }

    }
}
