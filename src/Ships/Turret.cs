/*
 * Sprite object that, for the player, turns every frame to face the mouse cursor in world space,
 * ignoring its parent's rotation.
 */
using System;
using AAITD.Objects;
using AAITD.Content;
using Microsoft.Xna.Framework;
using AAITD.Graphics;
using AAITD.Components;

namespace AAITD.Ships
{
    public class Turret : Object2D
    {
        public Turret(string texture, Vector2 position) : base(position, texture)
        {
            Graphics.layer = 0.2f;
            Transform.DisableParentRotation = true;
        }

        public override void Update(float elapsed)
        {
            if (IsPlayer)
            {
                Microsoft.Xna.Framework.Input.MouseState s = Microsoft.Xna.Framework.Input.Mouse.GetState();
                Vector2 mousePos = Camera.Instance.Deproject(new Vector2(s.X, s.Y));
                // The π/2 offset is the same one SimpleEnemyAI adds when facing along its
                // velocity.
                Transform.RelativeRotation = Util.Polar(mousePos - Position) + (float)Math.PI / 2;
            }

            base.Update(elapsed);
        }
    }
}
