/*
 * Holds one object's sprite settings and draws its texture at the owner's global position,
 * rotation and scale. Draw returns early when Visible is false, and the drawn tint is color faded
 * by fadeFactor.
 */
using Microsoft.Xna.Framework.Graphics;
using AAITD.Graphics;
using Microsoft.Xna.Framework;
using AAITD.Physics;

namespace AAITD.Components
{
    public class GraphicsComponent : ObjectComponent
    {
        public Color color = Color.White;

        /// <summary>
        /// Draw scales color, alpha included, by 1 minus this value: 0 is fully opaque, and 0.25
        /// leaves 0.75 of the colour.
        /// </summary>
        public float fadeFactor = 0;

        public GraphicsInfo GraphicsInfo;

        public SpriteEffects spriteEffects = SpriteEffects.None;

        public float layer = 0.05f;

        public float paralaxFactor = 0;

        public bool ParalaxEnabled = false;

        public bool Visible = true;

        public bool Occluder = false;

        private Rectangle targetRectangle;

        public GraphicsComponent()
        {

        }

        public GraphicsComponent(Texture2D t)
        {
            // The origin is the texture centre, so the sprite rotates and scales about its middle,
            // and the frame covers the whole texture.
            GraphicsInfo = new GraphicsInfo()
            {
                texture = t,
                origin = new Vector2(t.Width / 2.0f, t.Height / 2.0f),
                frameSize = new Point(t.Width, t.Height)
            };
        }

        public GraphicsComponent(GraphicsInfo i)
        {
            GraphicsInfo = i;
        }

        public override void Draw(SpriteBatch batch)
        {
            if (!Visible)
                return;

            // The source rectangle starts at (0,0) every time, so only the top-left frame of a
            // sheet is drawn.
            targetRectangle = new Rectangle(0, 0, GraphicsInfo.frameSize.X, GraphicsInfo.frameSize.Y);

            Vector2 pos = Transform.GlobalPosition;
            SpriteEffects eff = spriteEffects;
            batch.Draw(GraphicsInfo.texture, pos, targetRectangle, color * (1 - fadeFactor), Transform.GlobalRotation, GraphicsInfo.origin, Transform.GlobalScale, eff, layer);
        }
    }
}
