/*
 * Temporary state pushed by MainState.Swap that lerps the camera from one object to another over
 * 55 updates while drawing the gameplay state without updating it, then pops itself, zeroes the
 * camera position and attaches the camera to the destination.
 */
using AAITD.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using AAITD.Objects;

namespace AAITD.States
{
    public class PanTransition : GameState
    {
        MainState s;
        Object2D a, b;
        int length = 54;
        int current = 0;

        public PanTransition(MainState sub, Object2D a, Object2D b)
        {
            s = sub;
            this.a = a;
            this.b = b;
        }

        public void Update(float delta)
        {
            if (current > length)
            {
                GlobalStateManager.Pop();
                Camera.Instance.Position = Vector2.Zero;
                b.AddChild(Camera.Instance);
            }
            else
            {
                // Ratio runs from 0 to 1; at current 27 it is 0.5, putting the camera midway.
                float ratio = (float)current / length;
                Camera.Instance.Position = Vector2.Lerp(a.Position, b.Position, ratio);
                current++;
            }
        }

        public void Draw(SpriteBatch batch)
        {
            s.Draw(batch);
        }
    }
}
