using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AAITD.Particles
{
    /// <summary>
    /// Fires after a particle has been updated in a system.
    /// </summary>
    /// <param name="p">Particle that has been updated</param>
    /// <param name="s">System that the particle belonged to</param>
    /// <param name="elapsed">Time elapsed on particle update</param>
    /// <param name="userData">The system's custom supplied object</param>
    public delegate void ParticleUpdateHandler(Particle p, ParticleSystem s, double elapsed, Object userData);
}
