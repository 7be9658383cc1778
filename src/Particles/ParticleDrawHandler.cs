using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AAITD.Particles
{
    /// <summary>
    /// Fires after a particle has been drawn.
    /// </summary>
    /// <param name="p">Particle that has been drawn</param>
    /// <param name="s">System that the particle belonged to</param>
    /// <param name="camera">Sprite batch that the particle has been drawn to</param>
    /// <param name="userData">The system's custom supplied object</param>
    public delegate void ParticleDrawHandler(Particle p, ParticleSystem s, SpriteBatch camera, Object userData);
}
