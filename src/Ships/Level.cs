using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace AAITD.Ships
{
    /// <summary>
    /// One level: its enemies, the Target whose loss or capture ends it, where the player starts,
    /// and the clouds drawn behind the ships.
    /// </summary>
    public class Level
    {
        public class Cloud
        {
            public List<Vector2> points = new List<Vector2>();
            public Color color;
        }

        /// <summary>
        /// The enemies other than the Target.
        /// </summary>
        public List<Ship> Ships = new List<Ship>();
        public Ship Target;
        public Vector2 SpawnPoint;
        public List<Cloud> clouds = new List<Cloud>();
    }
}
