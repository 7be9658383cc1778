/*
 * Simple menu state. Update turns edge-triggered keyboard and first-gamepad input into selection
 * changes and presses on a list of buttons. Draw shows an optional background and each visible
 * button's label, with active ones in red. Update does not call base.Update, so the inherited
 * ScriptEngine is not stepped here.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace AAITD.States
{
    public class MenuState : ScriptState
    {
        public List<Button> buttons;
        public Texture2D tex;

        public MenuState(List<Button> _buttons, Texture2D _tex)
        {
            buttons = _buttons;
            tex = _tex;
        }

        public override void Update(float delta)
        {
            // A press counts only on the update the key or A button goes down, and every button
            // marked active then has onButtonPress called.
            if ((Keyboard.GetState().IsKeyDown(Keys.Enter) && Input.oldKeyState.IsKeyDown(Keys.Enter) != Input.newKeyState.IsKeyDown(Keys.Enter))
                || (GamePad.GetState(PlayerIndex.One).Buttons.A == ButtonState.Pressed && Input.oldPadState.Buttons.A != ButtonState.Pressed)
            ) 
            {
                for (int i = 0; i < buttons.Count; i++)
                {
                    if(buttons[i].isActive)
                        buttons[i].onButtonPress();
                }
            }
            // Down fires on a key press or when the left stick first crosses below -0.95, and
            // holding either does not repeat. It flips isActive on every button, so Up and Down
            // act alike: with two buttons, [active, inactive] becomes [inactive, active].
            if ((Keyboard.GetState().IsKeyDown(Keys.Down) && Input.oldKeyState.IsKeyDown(Keys.Down) != Input.newKeyState.IsKeyDown(Keys.Down))
                || (GamePad.GetState(PlayerIndex.One).ThumbSticks.Left.Y <= -.95 && Input.oldPadState.ThumbSticks.Left.Y > -.95)
            ) 
            {
                for (int i = 0; i < buttons.Count; i++)
                {
                    if (buttons[i].isActive)
                        buttons[i].isActive = false;
                    else
                        buttons[i].isActive = true;
                }
            }
            if ((Keyboard.GetState().IsKeyDown(Keys.Up) && Input.oldKeyState.IsKeyDown(Keys.Up) != Input.newKeyState.IsKeyDown(Keys.Up))
                || (GamePad.GetState(PlayerIndex.One).ThumbSticks.Left.Y >= .95 && Input.oldPadState.ThumbSticks.Left.Y < .95)
            )
            {
                for (int i = 0; i < buttons.Count; i++)
                {
                    if (buttons[i].isActive)
                        buttons[i].isActive = false;
                    else
                        buttons[i].isActive = true;
                }
            }
        }

        public override void Draw(SpriteBatch batch)
        {
            batch.Begin();
            if(tex != null)
                batch.Draw(this.tex, Vector2.Zero, Color.White);
            
            for (int i = 0; i < buttons.Count; i++)
            {
                // Hidden buttons are skipped here but still take part in selection and presses.
                if(buttons[i].visible)
                    batch.DrawString(Game1.Debug, buttons[i].displayName, buttons[i].position, buttons[i].isActive ? Color.Red : Color.Black);
            }

            batch.End();
        }
    }
}
