using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AAITD.Objects;


namespace AAITD.Components
{
    /// <summary>
    /// Behaviour attached to an Object2D and driven by its update and draw calls.
    /// </summary>
    public abstract class ObjectComponent
    {
        protected Object2D Container;
        /// <summary>
        /// These shortcuts throw while no container is attached, such as after OnRemove.
        /// </summary>
        protected TransformationComponent Transform { get { return Container.Transform; } }
        protected GraphicsComponent Graphics { get { return Container.Graphics; } }
        protected PhysicsComponent Physics { get { return Container.Physics; } }

        /* called once when added to an object */
        public virtual void OnAdd(Object2D container)
        {
            // Overrides should call this base method so the container is set.
            this.Container = container;
        }

        /* called once when removed from an object */
        public virtual void OnRemove()
        {
            this.Container = null;
        }

        /* called when the object is told to update too */
        public virtual void Update(float elapsed)
        {
        }
        /* called when the object is asked to draw itself */
        public virtual void Draw(SpriteBatch batch)
        {
        }
        public virtual void DebugDraw(SpriteBatch batch, SpriteFont font)
        {
        }
    }
}
