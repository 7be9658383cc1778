using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace AAITD.Particles
{
    /// <summary>
    /// Emitter that spawns each particle at a random point of an area, offset by its own position.
    /// </summary>
    public class AreaEmitter : PointEmitter
    {
        public BoundingBox Area;

        public AreaEmitter(ref BoundingBox area, Vector2 position)
        {
            Area = area;
            Transform.RelativePosition = position;
            Transform.Recalculate(0);
        }

        public override List<Particle> Emit()
        {
            List<Particle> ret = base.Emit();
            foreach (Particle p in ret)
            {
                p.Position = this.Position + new Vector2(
                    MathHelper.Lerp(Area.Min.X, Area.Max.X, (float)Util.Random.NextDouble()),
                    MathHelper.Lerp(Area.Min.Y, Area.Max.Y, (float)Util.Random.NextDouble()));
            }
            return ret;
        }
    }
}
