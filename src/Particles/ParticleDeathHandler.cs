using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AAITD.Particles
{
    /// <summary>
    /// Fires when a particle dies, before it is removed from its system.
    /// </summary>
    /// <param name="p">Particle that has died</param>
    /// <param name="s">System that the particle belonged to</param>
    /// <param name="userData">The system's custom supplied object</param>
    public delegate void ParticleDeathHandler(Particle p, ParticleSystem s, Object userData);
}
