/*
 * Base for scripts tied to an object: the Transform, Graphics and Physics shortcuts read through
 * Container, and the collision hook yields no responses unless overridden.
 */
using System.Collections.Generic;
using AAITD.Components;
using AAITD.Objects;
using Microsoft.Xna.Framework;

namespace AAITD.Scripting
{
    public abstract class ObjectScript : Script
    {
        protected Object2D Container;
        protected TransformationComponent Transform { get { return Container.Transform; } }
        protected GraphicsComponent Graphics { get { return Container.Graphics; } }
        protected PhysicsComponent Physics { get { return Container.Physics; } }

        public virtual IEnumerable<ScriptResponse> OnObjectCollision(Object2D other, Vector2 collisionPoint, Vector2 normal)
        {
            yield break;
        }
    }
}
