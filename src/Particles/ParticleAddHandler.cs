using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AAITD.Particles
{
    /// <summary>
    /// Fires after a particle is added to a system by an emitter.
    /// </summary>
    /// <param name="p">Particle that has been added</param>
    /// <param name="s">System that the particle belongs to</param>
    /// <param name="e">Emitter that added the particle</param>
    /// <param name="userData">The emitter's custom supplied object</param>
    public delegate void ParticleAddHandler(Particle p, ParticleSystem s, Emitter e, Object userData);
}
