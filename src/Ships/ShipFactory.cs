/*
 * Builds ships as vertical stacks of modules: a cockpit first, weapon or shield modules in the
 * middle, and a thruster last. The module factories pick a random texture variant, load its
 * matching "_light" texture, and take shield, thrust and cooldown values from tier arrays indexed
 * by level, so level must be 0 to 3. Weapon modules get an Activate callback that creates a
 * projectile through ProjectileFactory and adds it to MainState's projectile list.
 * SetModuleOffsets spaces a module array along Y and builds the ship's per-module colliders.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using AAITD.Components;
using AAITD.Scripting;
using AAITD.Scripts;

namespace AAITD.Ships
{
    public static class ShipFactory
    {
        public const float ModuleSeparation = 50;
        /// <summary>
        /// Indexed by level or tier, 0 to 3; any higher value throws IndexOutOfRangeException.
        /// </summary>
        public static int[] ShieldTierValues = new int[]{5, 12, 20, 30 };
        public static int[] ThrustTierValues = new int[]{3, 6, 9, 12};
        /// <summary>
        /// Base cooldowns, scaled by the gun types: at level 0 the plain gun gets 150 and the
        /// raycast gun 75.
        /// </summary>
        public static int[] ROFTierValues = new int[] { 100 , 80 , 70 , 60 };
        static string[] cockpitTextures = new string[] { "ship_parts/cockpit1", "ship_parts/cockpit2", "ship_parts/cockpit3" };
        static string[] thrusterTextures = new string[] { "ship_parts/thruster1", "ship_parts/thruster2" };
        /// <summary>
        /// Centres the stack on index n/2, with modules 50 units apart: 3 modules sit at Y -50, 0
        /// and 50; 4 modules sit at -100, -50, 0 and 50. Each module also gets a collision sphere
        /// of radius 65 at its offset, appended to the ship's list, so a second call adds a second
        /// set.
        /// </summary>
        public static void SetModuleOffsets(Ship ship, Module[] modules)
        {
            int numbModules = modules.Length;
            int mid = numbModules / 2;
            for (int i = 0; i < numbModules; i++)
            {
                float positionY = ModuleSeparation * (i - mid);
                modules[i].Transform.RelativePosition = new Vector2(0, positionY);
                modules[i].Index = i;
                modules[i].ParentID = ship.ID;
                // Every module records the last index, where the thruster sits in the stacks built
                // below.
                modules[i].thrusterIndex = numbModules - 1;
                // Later modules get slightly higher layer values, which keeps their draw depths
                // apart.
                modules[i].Graphics.layer += 0.001f * i;
                ship.Physics.RelativeCompCollider.Add(new BoundingSphere(new Vector3(0f, positionY, 0f), 65f));
            }
            ship.Physics.BoundingRadius = modules.Length * 25;
        }

        /// <summary>
        /// The two crossed vectors are exact opposites, perpendicular in the plane to the vector
        /// built from Rotation plus 90 degrees. The one with the larger projection onto the target
        /// picks child 0 or child 1, with ties going to child 1. The module therefore needs at
        /// least two children.
        /// </summary>
        public static Vector2 DetermineSide(Vector2 target, Module m)
        {
            Vector3 targetVector = Util.ToVector3(target - m.Position);
            Vector3 sideOne = Vector3.Cross(Util.ToVector3(Util.ConstructVector(m.Rotation + (float)Math.PI / 2.0f)), Vector3.Backward);
            Vector3 sideTwo = Vector3.Cross(Util.ToVector3(Util.ConstructVector(m.Rotation + (float)Math.PI / 2.0f)), Vector3.Forward);
            float sideOneProject = Vector3.Dot(sideOne, targetVector);
            float sideTwoProject = Vector3.Dot(sideTwo, targetVector);

            int preferedSide = sideOneProject > sideTwoProject ? 0 : 1;

            return m.Children[preferedSide].Position;
        }

        public static Module CreateGunTurret(Vector2 offset, int level)
        {
            // Two turret children are mirrored at X +39 and -39; the first one added becomes child
            // 0 for DetermineSide.
            Vector2 vectorOffset = new Vector2(39, 0);
            Turret turretOne = new Turret("ship_parts/turret1", vectorOffset);
            vectorOffset.X = vectorOffset.X * -1.0f;
            Turret turretTwo = new Turret("ship_parts/turret1", vectorOffset);
            // Random.Next(3) is 0 to 2, so the texture is gun1 to gun3.
            string gunTexture = "ship_parts/gun" + (Util.Random.Next(3) + 1);
            Module mgun = new Module(offset, gunTexture)
            {
                Weight = 1f,
                HitPoints = 1,
                Cooldown = ROFTierValues[level] * 1.5f,
                Lights = Content.ContentLoader.GetTexture(gunTexture + "_light"),
                Level = level
            };
            mgun.AddChild(turretOne);
            mgun.AddChild(turretTwo);
            // Fires from the turret chosen by DetermineSide toward the target point. The factory
            // call uses the captured creation level, while bullet.Level reads the module's current
            // Level.
            mgun.Activate = (m, mo) =>
            {
                Vector2 dir = mo - m.Position;
                dir.Normalize();
                Projectile bullet = ProjectileFactory.GetBullet(DetermineSide(mo, m), dir, level, m.ParentID);
                if(m.IsPlayer) bullet.fromPlayer = true;
                bullet.Level = m.Level;
                States.MainState.Projectiles.Add(bullet);
            };
            return mgun;
        }

        public static Module CreateRaycastGunTurret(Vector2 offset, int level)
        {
            Vector2 vectorOffset = new Vector2(39, 0);
            Turret turretOne = new Turret("ship_parts/turret2", vectorOffset);
            vectorOffset.X = vectorOffset.X * -1.0f;
            Turret turretTwo = new Turret("ship_parts/turret2", vectorOffset);
            string gunTexture = "ship_parts/gun" + (Util.Random.Next(3) + 1);
            Module mgun = new Module(offset, gunTexture)
            {
                Weight = 1f,
                HitPoints = 1,
                Cooldown = ROFTierValues[level] * 0.75f,
                Lights = Content.ContentLoader.GetTexture(gunTexture + "_light"),
                Level = level
            };
            mgun.AddChild(turretOne);
            mgun.AddChild(turretTwo);
            mgun.Activate = (m, mo) =>
            {
                Vector2 dir = mo - m.Position;
                dir.Normalize();
                Projectile bullet = ProjectileFactory.GetRaycastBullet(DetermineSide(mo, m), dir, level, m.ParentID);
                if (m.IsPlayer) bullet.fromPlayer = true;
                bullet.Level = m.Level;
                States.MainState.Projectiles.Add(bullet);
            };
            return mgun;
        }

        public static Module CreateMissileTurret(Vector2 offset, int level)
        {
            string mTexture = "ship_parts/missile" + (Util.Random.Next(2) + 1);
            Module mmis = new Module(offset, mTexture)
            {
                Weight = 1f,
                HitPoints = 1,
                Cooldown = ROFTierValues[level],
                Lights = Content.ContentLoader.GetTexture(mTexture + "_light"),
                Level = level
            };
            // Launches from the module's centre rather than a turret, heading along whichever side
            // direction points more toward the target instead of straight at it.
            mmis.Activate = (m, mo) =>
            {
                Vector2 dir = mo - m.Position;
                Vector3 tv = Util.ToVector3(dir);
                Vector3 sideOne = Vector3.Cross(Util.ToVector3(Util.ConstructVector(m.Rotation + (float)Math.PI / 2.0f)), Vector3.Backward);
                Vector3 sideTwo = Vector3.Cross(Util.ToVector3(Util.ConstructVector(m.Rotation + (float)Math.PI / 2.0f)), Vector3.Forward);
                float sideOneProject = Vector3.Dot(sideOne, tv);
                float sideTwoProject = Vector3.Dot(sideTwo, tv);

                dir.Normalize();
                Projectile mis = ProjectileFactory.GetMissile(m.Position, sideOneProject > sideTwoProject ? Util.ToVector2(sideOne) : Util.ToVector2(sideTwo), level, null, m.ParentID);
                if (m.IsPlayer) mis.fromPlayer = true;
                mis.Level = m.Level;
                States.MainState.Projectiles.Add(mis);
            };
            return mmis;
        }

        public static Module CreateShieldMod(Vector2 offset , int level)
        {
            string shieldTexture = "ship_parts/shield" + (Util.Random.Next(2) + 1);
            return new Module(offset, shieldTexture)
            {
                Weight = 1f,
                HitPoints = 1,
                ShieldPoints = ShieldTierValues[level],
                Lights = Content.ContentLoader.GetTexture(shieldTexture + "_light"),
                Level = level
            };
        }

        public static Ship CreatePlayerShip()
        {
            // The player ship is a fixed cockpit, a level 1 raycast gun and a thruster, with no
            // light textures.
            Ship newShip = new Ship(
                new Module[] {
                new Module(Vector2.Zero, cockpitTextures[0]) { ShieldPoints = 5},
                ShipFactory.CreateRaycastGunTurret(Vector2.Zero, 1) ,
                new Module(Vector2.Zero, thrusterTextures[0]) } );
            newShip.SetComponent("PlayerController", new PlayerControllerComponent());
            newShip.Physics.EnableCompositeCollider = true;
            return newShip;
        }

        public static Ship CreateEnemyShip(int tier)
        {
            List<Module> m = new List<Module>();
            string cockpitTexture = Util.Rand<string>(cockpitTextures);
            m.Add(new Module(Vector2.Zero, cockpitTexture) { ShieldPoints = ShieldTierValues[tier],
                Lights = Content.ContentLoader.GetTexture(cockpitTexture + "_light"),
                Level = tier });
            // Next(3) gives 0 to 2, and 15% of ships add 1 to 2 more. The loop runs numWeapons + 1
            // times, so a ship gets 1 to 5 middle modules; a roll of 1 with no bonus gives 2
            // middle modules and a 4-module ship.
            int numWeapons = Util.Random.Next(3);
            if(Util.Random.NextDouble() < 0.15) numWeapons += Util.Random.Next(2) + 1;
            for(int i = numWeapons; i >= 0; i--)
            {
                // Each slot becomes a plain gun, missile, raycast gun or shield module, with equal
                // odds.
                switch(Util.Random.Next(4))
                {
                    default:
                        m.Add(ShipFactory.CreateRaycastGunTurret(Vector2.Zero , tier));
                        break;
                    case 0:
                        m.Add(ShipFactory.CreateGunTurret(Vector2.Zero, tier));
                        break;
                    case 1:
                        m.Add(CreateMissileTurret(Vector2.Zero, tier));
                        break;
                    case 2:
                        m.Add(ShipFactory.CreateRaycastGunTurret(Vector2.Zero, tier));
                        break;
                    case 3:
                        m.Add(ShipFactory.CreateShieldMod(Vector2.Zero, tier));
                        break;
                }
            }

            // The thruster is added last, at the index SetModuleOffsets stores as thrusterIndex.
            string thrusterTexture = Util.Rand<string>(thrusterTextures);
            m.Add(new Module(Vector2.Zero, thrusterTexture) { Thrust = ShipFactory.ThrustTierValues[tier],
                Lights = Content.ContentLoader.GetTexture(thrusterTexture + "_light"),
                Level = tier });
            Ship newShip = new Ship(m.ToArray());
            newShip.Physics.Dynamic = true;
            newShip.Physics.EnableCompositeCollider = true;
            // Enemy ships use dynamic physics and run a SimpleEnemyAI script bound to the new
            // ship.
            newShip.Scripting.ActivateScript(new SimpleEnemyAI(newShip));
            return newShip;
        }
    }
}
