/*
 * Draws a ScriptState with a fading veil and button labels over it, and reveals the first button
 * once the fade has finished.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AAITD.States
{
    public class EndState : MenuState
    {
        ScriptState state;
        Color fade = Color.White;

        public EndState(List<Button> _buttons, ScriptState _state, Color _color) : base(_buttons, null)
        {
            state = _state;
            fade = _color;
            fade.A = 0;
        }

        public override void Update(float delta)
        {
            if (fade.A == 255)
            {
                buttons[0].visible = true;
            }
            // The base menu always receives a fixed step of 0.6666667 instead of delta.
            base.Update(0.6666667f);
        }

        public override void Draw(SpriteBatch batch)
        {
            state.Draw(batch);

            batch.Begin();

            // Alpha rises by one per Draw call, so the fade takes 255 draws; the 0.8 factor scales
            // alpha too, so the veil peaks near 204.
            if (fade.A < 255)
                fade.A += 1;
            batch.Draw(Content.ContentLoader.GetTexture("veil"), Vector2.Zero, null, fade * 0.8f);

            for (int i = 0; i < buttons.Count; i++)
            {
                if(buttons[i].visible)
                    batch.DrawString(Game1.Debug, buttons[i].displayName, buttons[i].position, buttons[i].isActive ? Color.Red : Color.Black);
            }

            batch.End();
        }
    }
}
