using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using AAITD.Components;
using AAITD.Objects;
using AAITD.States;

namespace AAITD.Ships
{
    /// <summary>
    /// A ship built of stacked modules; its hit points are those of the modules still attached.
    /// </summary>
    public class Ship : Object2D
    {
        /// <summary>
        /// Attached modules, in the same order as the collider spheres of the ship's Physics.
        /// </summary>
        public List<Module> Modules = new List<Module>();

        public int CurrentHitPoints { get { return Modules.Sum(m => m.HitPoints); } }

        public bool IsDead { get { return CurrentHitPoints <= 0; } }

        public Ship(Module[] modules)
        {
            Physics = new PhysicsComponent(MainState.world);
            foreach (Module m in modules)
            {
                AddChild(m);
                Modules.Add(m);
            }
            ShipFactory.SetModuleOffsets(this, modules);
            Transform.Recalculate(0);
        }

        /// <summary>
        /// Shields soak the damage first; what is left hits the module nearest the point, and a
        /// module with no hit points left is knocked off.
        /// </summary>
        public void TakeHit(int damage, Vector2 point)
        {
            foreach (Module m in Modules)
            {
                int absorbed = Math.Min(m.ShieldPoints, damage);
                m.ShieldPoints -= absorbed;
                damage -= absorbed;
            }
            if (damage <= 0 || Modules.Count == 0)
                return;

            Module hit = Modules.OrderBy(m => Vector2.Distance(m.Position, point)).First();
            hit.HitPoints -= damage;
            if (hit.HitPoints <= 0)
                KnockOff(hit);
        }

        /// <summary>
        /// The module leaves the ship and drifts away as debris.
        /// </summary>
        void KnockOff(Module m)
        {
            int index = Modules.IndexOf(m);
            Modules.RemoveAt(index);
            Physics.RelativeCompCollider.RemoveAt(index);

            Vector2 position = m.Position;
            float rotation = m.Rotation;
            RemoveChild(m);
            m.Position = position;
            m.Rotation = rotation;
            m.Physics = new PhysicsComponent(MainState.world)
            {
                Velocity = Physics.Velocity + Util.RandomVector(30),
                AngularVelocity = Util.RandSign() * 0.5f
            };
            MainState.Debris.Add(m);
            m.Explode();
        }
    }
}
