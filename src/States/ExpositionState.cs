/*
 * Menu screen showing one texture that fades to black. After a fixed delay the tint drops one step
 * per channel every second update, and menu input is handled only once the delay is over.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
    
namespace AAITD.States
{
    public class ExpositionState : MenuState
    {
        private Texture2D expositionText;
        private Color fadeColor = Color.White;
        private int inputDelay = 210;
        private int ticker = 0;
     
        /// <summary>
        /// The base gets a null texture, so its Draw adds only the button labels over this texture.
        /// </summary>
        public ExpositionState(string path, List<Button> buttons) : base(buttons, null)
        {
            expositionText = Content.ContentLoader.GetTexture(path);
        }

        public override void Update(float delta)
        {
            if (inputDelay > 0)
            {
                inputDelay--;
                return;
            }

            // Counted in updates, not delta: after 210 updates of delay, the white tint's 255
            // steps taken on every second update reach transparent black on the 509th update.
            if (fadeColor.A > 0 && ticker == 0)
            {
                fadeColor.A -= 1;
                fadeColor.B -= 1;
                fadeColor.G -= 1;
                fadeColor.R -= 1;
            }
            ticker++;
            ticker %= 2;
            base.Update(delta);
        }

        public override void Draw(SpriteBatch batch)
        {
            batch.Begin();
            batch.Draw(expositionText, Vector2.Zero, fadeColor);
            batch.End();

            base.Draw(batch);
        }
    }
}
