using System;
using Microsoft.Xna.Framework;

namespace AAITD.Ships
{
    /// <summary>
    /// Makes the levels in turn, each with more enemies of a higher tier than the last.
    /// </summary>
    public static class LevelFactory
    {
        /// <summary>
        /// Levels made since the last reset; the first level is number 0.
        /// </summary>
        static int levelNumber = 0;

        public static Level GenLevel()
        {
            Level level = new Level() { SpawnPoint = new Vector2(200, 100) };
            // Tiers stop at 3, the last entry of ShipFactory's tier tables.
            int topTier = Math.Min(levelNumber, ShipFactory.ShieldTierValues.Length - 1);

            for (int i = 0; i < 2 + levelNumber; i++)
            {
                Ship enemy = ShipFactory.CreateEnemyShip(Util.Random.Next(topTier + 1));
                enemy.Position = level.SpawnPoint + Util.ConstructVector((float)Util.Random.NextDouble() * MathHelper.TwoPi) * MathHelper.Lerp(700, 1800, (float)Util.Random.NextDouble());
                level.Ships.Add(enemy);
            }
            level.Target = ShipFactory.CreateEnemyShip(topTier);
            level.Target.Position = level.SpawnPoint + Util.ConstructVector((float)Util.Random.NextDouble() * MathHelper.TwoPi) * 1500;

            for (int i = 0; i < 4; i++)
            {
                Level.Cloud cloud = new Level.Cloud()
                {
                    color = new Color(Util.Random.Next(256), Util.Random.Next(256), Util.Random.Next(256)) * 0.25f
                };
                Vector2 centre = Util.RandomWithinPolarRange(level.SpawnPoint, 3000);
                for (int j = 0; j < 6; j++)
                    cloud.points.Add(Util.RandomWithinPolarRange(centre, 400));
                level.clouds.Add(cloud);
            }

            levelNumber++;
            return level;
        }

        public static void Reset()
        {
            levelNumber = 0;
        }
    }
}
