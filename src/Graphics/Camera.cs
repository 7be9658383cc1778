/*
 * Single shared camera object whose global transform becomes a view matrix for drawing, with
 * Deproject mapping screen points back into world space.
 */
using Microsoft.Xna.Framework;
using AAITD.Components;
using AAITD.Objects;

namespace AAITD.Graphics
{
    public class Camera : Object2D
    {
        public static readonly Camera Instance = new Camera();

        private Camera()
        {
            this.Transform.DisableParentRotation = true;
            this.Scale = new Vector2(.5f);
        }

        public Matrix GetTransformation()
        {
            var scale = this.Transform.GlobalScale;
            var rotation = this.Transform.GlobalRotation;
            var translation = -this.Transform.GlobalPosition;
            var translationMatrix = Matrix.CreateTranslation(translation.X, translation.Y, 0);
            var rotationMatrix = Matrix.CreateRotationZ(rotation);
            // Matrices apply left to right: translate, rotate, offset, then scale. With the
            // default 0.5 scale, the camera's own position lands at (640, 360).
            var offsetMatrix = Matrix.CreateTranslation(1280, 720, 0);
            var scaleMatrix = Matrix.CreateScale(scale.X, scale.Y, 1);
            return translationMatrix * rotationMatrix * offsetMatrix * scaleMatrix;
        }
        public Vector2 Deproject(Vector2 v)
        {
            var t = GetTransformation();
            return Vector2.Transform(v, Matrix.Invert(t));
        }
    }
}
