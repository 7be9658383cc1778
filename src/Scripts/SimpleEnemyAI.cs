/*
 * Script coroutine that moves an enemy ship around the player and fires its modules on a timer.
 * Each resumption of Execute does one step: face along the velocity, approach, retreat or circle
 * depending on distance, then count down the weapon timer. yield return null hands control back
 * until the next step. Velocity is set directly, always at speed 50.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using AAITD.Objects;
using AAITD.Scripting;
using AAITD.Ships;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace AAITD.Scripts
{
    public class SimpleEnemyAI : ObjectScript
    {
        Vector3 rdir = (Util.Random.NextDouble() < 0.49 ? Vector3.Forward : Vector3.Backward);
        float orbitRange;
        int weaponcd;

        public SimpleEnemyAI(Object2D o)
        {
            Container = o;
            // The preferred distance is uniform between 400 and 1500. The enemy circles inside the
            // band from orbitRange to orbitRange + 200.
            orbitRange = MathHelper.Lerp(400, 1500, (float)Util.Random.NextDouble());
        }

        public override IEnumerable<ScriptResponse> Execute()
        {
            while (true)
            {
                Vector2 pp = AAITD.States.MainState.Player.Position;
                Vector2 dirtop = pp - Transform.GlobalPosition;

                if (dirtop.Length() > 1e-6)
                    dirtop.Normalize();

                Vector2 fwdir = Physics.Velocity;
                if (fwdir.Length() > 0.1 && !Physics.Colliding) {
                    fwdir.Normalize();
                    Transform.RelativeRotation = Util.Polar(fwdir) + (float)Math.PI / 2;
                    Transform.Recalculate();
                }

                Vector2 diff = AAITD.States.MainState.Player.Position - Physics.Position;

                if (diff.Length() > 0.01)
                    diff.Normalize();

                Ship ship = Container as Ship;

                float dist = Vector2.Distance(pp, Transform.GlobalPosition);

                if (dist < 1200)
                {
                    if (dist > orbitRange + 200)
                    {
                        Physics.Velocity = (dirtop) * 50;
                    }
                    else if (dist < orbitRange)
                    {
                        Physics.Velocity = (-dirtop) * 50;
                    }
                    else
                    {
                        // Crossing the in-plane player direction with ±Z gives a perpendicular:
                        // diff (1,0) crossed with Forward (0,0,-1) is (0,1). rdir therefore fixes
                        // this enemy's circling direction.
                        Vector2 a = Util.ToVector2(Vector3.Cross(Util.ToVector3(diff), rdir));
                        fwdir = Vector2.Lerp(fwdir, a, 0.05f);
                        Physics.Velocity = (fwdir) * 50;
                    }
                }

                // weaponcd starts at 0, so the first volley comes on the second step. After that a
                // volley comes every 91 steps: reset to 90, then decremented to -1.
                if (weaponcd < 0)
                {
                    foreach (Module m in ship.Modules)
                    {
                        if (m.Activate != null)
                            m.Activate(m, m.Position + this.LolFuzz(diff * 10));
                    }

                    weaponcd = 90;
                }

                weaponcd--;

                yield return null;
            }
        }

        /// <summary>
        /// Only the direction's angle is kept, turned by a random offset of up to a quarter turn
        /// either way, so the length of diff * 10 has no effect.
        /// </summary>
        private Vector2 LolFuzz(Vector2 direction)
        {
            float angle = Util.Polar(direction);

            float randomv = MathHelper.Lerp((float)Math.PI / 2, -(float)Math.PI / 2, (float)Util.Random.NextDouble());

            return Util.ConstructVector(angle + randomv);
        }

        public override Metadata GetMetadata
        {
            get { return new Metadata { Name = "SimpleEnemyAI" }; }
        }
    }
}
