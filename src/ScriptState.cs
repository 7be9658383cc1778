/*
 * Game state whose Update steps its own ScriptComponent by the frame time; its Draw draws nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AAITD
{
    public class ScriptState : GameState
    {
        public virtual void Update(float delta)
        {
            ScriptEngine.Update(delta);
        }

        public virtual void Draw(SpriteBatch batch)
        {

        }

        protected Components.ScriptComponent ScriptEngine = new Components.ScriptComponent();
    }
}
