/*
 * Contract for a game screen: advance by a time step, then draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AAITD
{
    public interface GameState
    {
        void Update(float delta);
        void Draw(SpriteBatch batch);
    }
}
