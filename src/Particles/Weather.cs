/*
 * Drives falling snow or ash by pointing a shared upper emitter at the chosen weather's settings,
 * particle prototype and particle system, then firing it at a rate set by intensity. Initialize
 * must run first: it builds both emitters, both settings and both prototypes, selects snow and
 * sets intensity to one half. SetWeather repoints the emitter afterwards. Update, called each
 * frame, adds intensity to a counter and emits once the total reaches one.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AAITD.Particles;

namespace AAITD.Particles
{
    public static class Weather
    {
        public static float Intensity;
        public static WeatherType WeatherType;
        /// <summary>
        /// Reset to zero rather than reduced by one, so any overshoot is dropped; at 0.3 the sums
        /// run 0.3, 0.6, 0.9, 1.2, so emission lands on every fourth update.
        /// </summary>
        static float counter;

        public static AreaEmitter UpperEmitter;
        public static AreaEmitter LowerEmitter;

        static EmitterSettings SnowSettings;
        static EmitterSettings AshSettings;

        static Particle SnowParticlePrototype;
        static Particle AshParticlePrototype;

        public static void SetWeather(float intensity, WeatherType type)
        {
            // Stored before the type check so the None branch can overwrite it with zero, which
            // keeps the counter from ever growing.
            Intensity = intensity;
            WeatherType = type;
            // The emitter takes the chosen weather's settings; with none it emits nothing.
            if (type == WeatherType.Snow) SetSnow();
            else if (type == WeatherType.Ash) SetAsh();
            else if (type == WeatherType.None) Intensity = 0;
        }

        public static void Initialize()
        {
            // A flat band 800 wide and 50 tall with Z at zero; both emitters share it and differ
            // only in the vector passed second.
            BoundingBox area = new BoundingBox(new Vector3(0, -50, 0), new Vector3(800, 0, 0));
            UpperEmitter = new AreaEmitter(ref area, new Vector2(0, 0));
            LowerEmitter = new AreaEmitter(ref area, new Vector2(0, 400));

            // Snow and ash use identical numbers here, so they differ only in the particle system
            // each setter assigns.
            SnowSettings = new EmitterSettings();
            SnowSettings.EmitTime = .25f;
            SnowSettings.NumbParticlesMin = 0;
            SnowSettings.NumbParticlesMax = 2;
            SnowSettings.VelocityMin = .25f;
            SnowSettings.VelocityMax = 1;
            // An angle of Pi over two radians with zero variation on either side.
            SnowSettings.EmitDirection = MathHelper.Pi / 2;
            SnowSettings.EmitVariationMax = 0;
            SnowSettings.EmitVariationMin = .00f;

            SnowParticlePrototype = new Particle();
            SnowParticlePrototype.AnimationFrame = 0;
            SnowParticlePrototype.AngularVelocity = 0f;
            SnowParticlePrototype.MaxLife = 1000;
            SnowParticlePrototype.Scale = .75f;
            SnowParticlePrototype.Rotation = 0;

            AshSettings = new EmitterSettings();
            AshSettings.EmitTime = .25f;
            AshSettings.NumbParticlesMin = 0;
            AshSettings.NumbParticlesMax = 2;
            AshSettings.VelocityMin = .25f;
            AshSettings.VelocityMax = 1;
            AshSettings.EmitDirection = MathHelper.Pi / 2;
            AshSettings.EmitVariationMax = 0;
            AshSettings.EmitVariationMin = .00f;

            AshParticlePrototype = new Particle();
            AshParticlePrototype.AnimationFrame = 0;
            AshParticlePrototype.AngularVelocity = 0f;
            AshParticlePrototype.MaxLife = 1000;
            AshParticlePrototype.Scale = .75f;
            AshParticlePrototype.Rotation = 0;

            // Must follow building the emitters, since SetSnow writes into UpperEmitter; snow
            // stays the default until SetWeather picks another.
            SetSnow();

            Intensity = .5f;
        }

        /// <summary>
        /// Counts updates, not time: gameTime goes unread, so at intensity 0.5 the emitter fires on
        /// every second update however long each frame is.
        /// </summary>
        public static void Update(GameTime gameTime)
        {
            counter += Intensity;
            if (counter >= 1)
            {
                UpperEmitter.EmitToSystem();
                counter = 0;
            }
        }       

        /// <summary>
        /// Reads ParticleManager.SnowSystem at call time, so the emitter takes whatever system that
        /// field holds then.
        /// </summary>
        private static void SetSnow()
        {
            UpperEmitter.EmitterSettings = SnowSettings;
            UpperEmitter.Prototype = SnowParticlePrototype;
            UpperEmitter.ParticleSystem = ParticleManager.SnowSystem;
        }

        private static void SetAsh()
        {
            UpperEmitter.EmitterSettings = AshSettings;
            UpperEmitter.Prototype = AshParticlePrototype;
            UpperEmitter.ParticleSystem = ParticleManager.AshSystem;
        }

    }

    /// <summary>
    /// SetWeather acts on Snow, Ash and None; Rain and Heat change only the stored intensity and
    /// type.
    /// </summary>
    public enum WeatherType
    {
        None = 0,
        Snow = 1,
        Ash = 2,
        Rain = 3,
        Heat = 4
    }

}
