/*
 * Abstract particle emitter that is also a scene object; subclasses either return new particles
 * from Emit or push them into their ParticleSystem.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using AAITD.Objects;
using Microsoft.Xna.Framework;
using AAITD.Components;
using AAITD.Scripting;

namespace AAITD.Particles
{
    public abstract class Emitter : Object2D
    {
        public abstract List<Particle> Emit();
        public abstract void EmitToSystem();
        public abstract ParticleSystem ParticleSystem { get; set; }

        public Emitter Next;
    }
}
