/*
 * Builds and owns the game's particle effects as static state. Each Init method creates a
 * ParticleSystem, registers its update callbacks and a DefaultUserOptions block, and for most
 * effects also fills a Particle prototype, an EmitterSettings record and a ready-made emitter that
 * ties the three together. Initialize must run before anything reads the systems, emitters or
 * Get*Emitter results, because until then these static members hold their default values. Each
 * frame, Update advances the built systems and Draw renders them through the camera in two sprite
 * batches: alpha-blended effects first, then additive glowing effects. Both methods skip any
 * system that is still null.
 */
using AAITD.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AAITD.Content;

namespace AAITD.Particles
{
    /// <summary>
    /// All members are static, so there is one set of systems per program, and every caller reads
    /// and feeds the same objects.
    /// </summary>
    public static class ParticleManager
    {
        /// <summary>
        /// Emission parameters for each effect, filled by the matching Init method. The same value
        /// is handed to that effect's generic emitter and to every emitter the matching Get*Emitter
        /// method builds.
        /// </summary>
        private static EmitterSettings FireSettings;
        private static EmitterSettings DustSettings;
        private static EmitterSettings DirtSettings;
        private static EmitterSettings SparkSettings;
        private static EmitterSettings BloodSettings;
        private static EmitterSettings DebrisSettings;
        private static EmitterSettings SmokeSettings;
        private static EmitterSettings FireballSettings;

        /// <summary>
        /// Template particles that the emitters receive as Prototype. Each one is filled once in
        /// its Init method and is not changed anywhere else in this class.
        /// </summary>
        private static Particle FireParticlePrototype;
        private static Particle DustParticlePrototype;
        private static Particle DirtParticlePrototype;
        private static Particle SparkParticlePrototype;
        private static Particle BloodParticlePrototype;
        private static Particle DebrisParticlePrototype;
        private static Particle SmokeParticlePrototype;
        private static Particle FireballParticlePrototype;
        /// <summary>
        /// The ring and flare explosion prototypes are public, and this class builds no emitter or
        /// settings for them, so anything that emits them has to set up its own emitter around
        /// them.
        /// </summary>
        public static Particle RingExplosionParticlePrototype;
        public static Particle FlareExplosionParticlePrototype;

        /// <summary>
        /// Each system is assigned only by its Init method and stays null until that method runs,
        /// which is why Update and Draw test each one for null before use.
        /// </summary>
        public static ParticleSystem FireSystem { get; private set; }
        public static ParticleSystem DustSystem { get; private set; }
        public static ParticleSystem SmokeSystem { get; private set; }
        public static ParticleSystem SparkSystem { get; private set; }
        public static ParticleSystem DirtSystem { get; private set; }
        public static ParticleSystem BloodSystem { get; private set; }
        public static ParticleSystem DebrisSystem { get; private set; }
        public static ParticleSystem FireballSystem { get; private set; }
        public static ParticleSystem SnowSystem { get; private set; }
        public static ParticleSystem AshSystem { get; private set; }
        public static ParticleSystem RingExplosionSystem { get; private set; }
        public static ParticleSystem FlareExplosionSystem { get; private set; }

        /// <summary>
        /// Pre-wired emitters with a fixed prototype, system and settings and no position set here.
        /// The Get*Emitter methods instead build a fresh emitter with a position on each call.
        /// </summary>
        public static PointEmitter GenericFireEmitter { get; private set; }
        /// <summary>
        /// Several emitters are typed as the Emitter base but are only ever assigned a
        /// PointEmitter. That is why their Init methods cast back to PointEmitter to set Prototype
        /// and EmitterSettings.
        /// </summary>
        public static Emitter GenericDustEmitter { get; private set; }
        public static PointEmitter GenericSmokeEmitter { get; private set; }
        public static PointEmitter GenericSparkEmitter { get; private set; }
        public static Emitter GenericDirtEmitter { get; private set; }
        public static Emitter GenericBloodEmitter { get; private set; }
        public static Emitter GenericDebrisEmitter { get; private set; }
        public static Emitter FireballEmitter { get; private set; }

        /// <summary>
        /// Returns a new emitter on every call, so each caller gets its own emitter and transform,
        /// while all of them are given the same FireSystem, FireParticlePrototype and FireSettings.
        /// Call it only after Initialize, because before that those fields still hold null or
        /// default values.
        /// </summary>
        public static PointEmitter GetFireEmitter(Vector2 position)
        {
            // Transform = { ... } is a nested object initializer. It sets RelativePosition on the
            // Transform that the new emitter already holds rather than assigning a new Transform
            // object.
            return new PointEmitter()
            {
                EmitterSettings = FireSettings,
                ParticleSystem = FireSystem,
                Prototype = FireParticlePrototype,
                Transform = { RelativePosition = position }
            };
        }

        /// <summary>
        /// Same construction as GetFireEmitter, but wired to the dust system, prototype and
        /// settings.
        /// </summary>
        public static PointEmitter GetDustEmitter(Vector2 position)
        {
            return new PointEmitter()
            {
                EmitterSettings = DustSettings,
                ParticleSystem = DustSystem,
                Prototype = DustParticlePrototype,
                Transform = { RelativePosition = position }
            };
        }

        /// <summary>
        /// Same construction as GetFireEmitter, but wired to the dirt system, prototype and
        /// settings.
        /// </summary>
        public static PointEmitter GetDirtEmitter(Vector2 position)
        {
            return new PointEmitter()
            {
                EmitterSettings = DirtSettings,
                ParticleSystem = DirtSystem,
                Prototype = DirtParticlePrototype,
                Transform = { RelativePosition = position }
            };
        }

        /// <summary>
        /// Builds eight systems: dust, dirt, fire, spark, smoke, fireball, ring explosion and flare
        /// explosion. None of these eight Init methods reads state set by another, so their order
        /// here does not matter. Calling Initialize again replaces every static reference with new
        /// objects, while emitters handed out earlier keep whatever values they were given.
        /// </summary>
        public static void Initialize()
        {
            InitDust();
            InitDirt();
            InitFire();
            InitSpark();
            InitSmoke();
            InitFireball();
            InitRingExplosion();
            InitFlareExplosion();
        }

        /// <summary>
        /// Passes the same gameTime value to fire, dust, smoke, spark, dirt, fireball, ring
        /// explosion and flare explosion. Null systems are skipped, so calling this before
        /// Initialize does nothing.
        /// </summary>
        public static void Update(float gameTime)
        {
            if (FireSystem != null) FireSystem.Update(gameTime);
            if (DustSystem != null) DustSystem.Update(gameTime);
            if (SmokeSystem != null) SmokeSystem.Update(gameTime);
            if (SparkSystem != null) SparkSystem.Update(gameTime);
            if (DirtSystem != null) DirtSystem.Update(gameTime);
            if (FireballSystem != null) FireballSystem.Update(gameTime);
            if (RingExplosionSystem != null) RingExplosionSystem.Update(gameTime);
            if (FlareExplosionSystem != null) FlareExplosionSystem.Update(gameTime);

        }

        /// <summary>
        /// Renders in two Begin/End passes that share one camera matrix, fetched once up front.
        /// Deferred sorting keeps sprites in submission order. Within a pass, later systems
        /// therefore draw over earlier ones, and the whole additive pass draws over the
        /// alpha-blended pass.
        /// </summary>
        public static void Draw(SpriteBatch batch)
        {
            var camTransform = Camera.Instance.GetTransformation();
            
            // The four nulls take the SpriteBatch defaults for sampler, depth-stencil and
            // rasterizer state and for the effect. The camera matrix maps particle positions into
            // view, so the same matrix must be used in both passes or the two groups would drift
            // apart on screen.
            batch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, camTransform);
            if (DustSystem != null) DustSystem.Draw(batch);
            if (SmokeSystem != null) SmokeSystem.Draw(batch);
            if (DirtSystem != null) DirtSystem.Draw(batch);
            if (BloodSystem != null) BloodSystem.Draw(batch);
            if (DebrisSystem != null) DebrisSystem.Draw(batch);
            if (SnowSystem != null) SnowSystem.Draw(batch);
            if (AshSystem != null) AshSystem.Draw(batch);
            if (RingExplosionSystem != null) RingExplosionSystem.Draw(batch);
            if (FlareExplosionSystem != null) FlareExplosionSystem.Draw(batch);
            batch.End();

            // Additive blending adds each sprite's color to what is already on screen. Fire,
            // sparks and fireballs therefore brighten the dust and smoke under them, and a
            // gradient stop of (0,0,0,0) adds nothing at all.
            batch.Begin(SpriteSortMode.Deferred, BlendState.Additive, null, null, null, null, camTransform);
            if (FireSystem != null) FireSystem.Draw(batch);
            if (SparkSystem != null) SparkSystem.Draw(batch);
            if (FireballSystem != null) FireballSystem.Draw(batch);
            batch.End();

        }

        /// <summary>
        /// Sets up a fire effect that uses the shared "Particle" graphic. It is the only effect
        /// here that registers color, size and damping callbacks together.
        /// </summary>
        private static void InitFire()
        {
            FireSystem = new ParticleSystem(ContentLoader.GetGraphicsInfo("Particle"));

            FireSystem.AnimationScale = 1f;
            FireSystem.OnParticleUpdate.Add(ParticleSystem.GradientColorController);
            FireSystem.OnParticleUpdate.Add(ParticleSystem.ParticleSizeController);
            FireSystem.OnParticleUpdate.Add(ParticleSystem.ParticleDampEffect);

            var userOptions = new ParticleSystem.DefaultUserOptions();
            // Multiplying a Color by a float scales all four channels and clamps each to 0–255.
            // The stops are therefore: (255,0,0)*0 = (0,0,0,0), fully transparent; (255,10,0)*20 =
            // (255,200,0,255), opaque orange-yellow; (255,0,0)*10 = (255,0,0,255), opaque red; and
            // finally transparent again.
            var colors = new[]
            {
                new Color(255, 0, 0) * 0,
                new Color(255, 10, 0) * 20,
                new Color(255, 0, 0) * 10,
                new Color(0, 0, 0, 0)
            };
            userOptions.ColorGradient = new Gradient(colors);

            userOptions.LinearDamping = 1.07f;
            userOptions.AngularDamping = 1.4f;

            // The force is (0,-1), the opposite sign to the positive y forces given to dirt,
            // sparks and blood, and it has the smallest magnitude of any ConstantForce set here.
            userOptions.ConstantForce = new Vector2(0, -1f);
            userOptions.GraphicInfo = ContentLoader.GetGraphicsInfo("Particle");
            // SizeEnd 9 is exactly double SizeBegin 4.5.
            userOptions.SizeBegin = 4.5f;
            userOptions.SizeEnd = 9f;
            FireSystem.UserData.Add(userOptions);

            FireParticlePrototype = new Particle();
            FireParticlePrototype.AnimationFrame = 0;
            FireParticlePrototype.AngularVelocity = 0.0f;
            // MaxLife 40 is shorter than dirt's 60 and longer than spark's 20.
            FireParticlePrototype.MaxLife = 40;
            FireParticlePrototype.Scale = 0.5f;
            FireParticlePrototype.Rotation = 0;

            FireSettings = new EmitterSettings();
            // EmitTime 0.05 is a fifth of the 0.25 that most other effects use. Only the fireball
            // shares this shorter value.
            FireSettings.EmitTime = 0.05f;
            FireSettings.NumbParticlesMin = 1;
            FireSettings.NumbParticlesMax = 2;
            FireSettings.VelocityMin = 0.5f;
            FireSettings.VelocityMax = 1.5f;
            // The range from -Pi to Pi spans a full 2π around EmitDirection 0. That is the same
            // width the dirt, dust, spark, blood, debris and fireball effects get from their 0 to
            // TwoPi range.
            FireSettings.EmitVariationMin = -MathHelper.Pi;
            FireSettings.EmitVariationMax = MathHelper.Pi;
            FireSettings.EmitDirection = 0f;
            
            // The ±0.05 angular velocity is one twentieth of the spark's ±1.
            FireSettings.AngularVelocityMax = 0.05f;
            FireSettings.AngularVelocityMin = -0.05f;

            // Receives the same system, prototype and settings as GetFireEmitter, but no position.
            GenericFireEmitter = new PointEmitter();
            GenericFireEmitter.ParticleSystem = FireSystem;
            GenericFireEmitter.Prototype = FireParticlePrototype;
            GenericFireEmitter.EmitterSettings = FireSettings;
        }

        /// <summary>
        /// Sets up dirt with a brown gradient and a positive y constant force.
        /// </summary>
        private static void InitDirt()
        {
            DirtSystem = new ParticleSystem(ContentLoader.GetGraphicsInfo("Particle"));

            DirtSystem.AnimationScale = 1f;

            DirtSystem.OnParticleUpdate.Add(ParticleSystem.ParticleDampEffect);
            DirtSystem.OnParticleUpdate.Add(ParticleSystem.GradientColorController);

            var userOptions = new ParticleSystem.DefaultUserOptions();
            // The Color constructor takes its alpha directly, with no scaling, so the first stop
            // is brown at alpha 120 and fades to fully transparent.
            var colors = new[]
            {
                new Color(120, 90, 40, 120), new Color(0, 0, 0, 0)
            };

            userOptions.ColorGradient = new Gradient(colors);
            userOptions.AngularDamping = 1f;
            userOptions.LinearDamping = 1.1f;
            // The force (0,2) has twice fire's magnitude and the opposite sign.
            userOptions.ConstantForce = new Vector2(0, 2f);
            userOptions.GraphicInfo = ContentLoader.GetGraphicsInfo("Particle");
            DirtSystem.UserData.Add(userOptions);

            DirtParticlePrototype = new Particle();
            DirtParticlePrototype.AnimationFrame = 0;
            DirtParticlePrototype.AngularVelocity = 0.0f;
            DirtParticlePrototype.MaxLife = 60;
            DirtParticlePrototype.Scale = 1f;
            DirtParticlePrototype.Rotation = 0;

            DirtSettings = new EmitterSettings();
            DirtSettings.EmitTime = 0.25f;
            // Each emission picks between 15 and 20 particles, far more than fire's 1 to 2.
            DirtSettings.NumbParticlesMin = 15;
            DirtSettings.NumbParticlesMax = 20;
            DirtSettings.VelocityMin = 1f;
            DirtSettings.VelocityMax = 2f;
            DirtSettings.EmitVariationMax = MathHelper.TwoPi;
            DirtSettings.EmitVariationMin = 0f;

            // The property is typed Emitter, so the two lines below cast to PointEmitter. The cast
            // cannot produce null here, because the object was just created as a PointEmitter.
            GenericDirtEmitter = new PointEmitter();
            GenericDirtEmitter.ParticleSystem = DirtSystem;
            (GenericDirtEmitter as PointEmitter).Prototype = DirtParticlePrototype;
            (GenericDirtEmitter as PointEmitter).EmitterSettings = DirtSettings;
        }

        /// <summary>
        /// Sets up dust, which pairs the gradient with DelayedFadeToAlpha instead of a size or
        /// damping callback.
        /// </summary>
        private static void InitDust()
        {
            DustSystem = new ParticleSystem(ContentLoader.GetGraphicsInfo("Particle"));

            DustSystem.AnimationScale = 1f;

            DustSystem.OnParticleUpdate.Add(ParticleSystem.GradientColorController);
            DustSystem.OnParticleUpdate.Add(ParticleSystem.DelayedFadeToAlpha);

            var userOptions = new ParticleSystem.DefaultUserOptions();
            // 52, 53, 54 and the alpha of 255 each times 150 all clamp to 255. The first stop is
            // therefore opaque white (255,255,255,255), not a dark grey, and the second stop is
            // transparent.
            var colors = new[]
            {
                new Color(52, 53, 54) * 150, new Color(0, 0, 0, 0)
            };

            userOptions.ColorGradient = new Gradient(colors);
            userOptions.AngularDamping = 1f;
            userOptions.LinearDamping = 1.1f;
            userOptions.GraphicInfo = ContentLoader.GetGraphicsInfo("Particle");
            DustSystem.UserData.Add(userOptions);

            DustParticlePrototype = new Particle();
            DustParticlePrototype.AnimationFrame = 0;
            DustParticlePrototype.AngularVelocity = 0.0f;
            DustParticlePrototype.MaxLife = 30;
            // Scale 2.5 is five times fire's 0.5 and matches debris.
            DustParticlePrototype.Scale = 2.5f;
            DustParticlePrototype.Rotation = 0;

            DustSettings = new EmitterSettings();
            DustSettings.EmitTime = 0.25f;
            DustSettings.NumbParticlesMin = 10;
            DustSettings.NumbParticlesMax = 15;
            DustSettings.VelocityMin = 1f;
            DustSettings.VelocityMax = 2f;
            DustSettings.EmitVariationMax = MathHelper.TwoPi;
            DustSettings.EmitVariationMin = 0f;

            GenericDustEmitter = new PointEmitter();
            GenericDustEmitter.ParticleSystem = DustSystem;
            (GenericDustEmitter as PointEmitter).Prototype = DustParticlePrototype;
            (GenericDustEmitter as PointEmitter).EmitterSettings = DustSettings;
        }

        /// <summary>
        /// Sets up sparks. Both the system and its options use the "sparkle" graphic.
        /// </summary>
        private static void InitSpark()
        {
            SparkSystem = new ParticleSystem(ContentLoader.GetGraphicsInfo("sparkle"));

            SparkSystem.AnimationScale = 1f;

            SparkSystem.OnParticleUpdate.Add(ParticleSystem.GradientColorController);
            SparkSystem.OnParticleUpdate.Add(ParticleSystem.ParticleForceEffect);

            var userOptions = new ParticleSystem.DefaultUserOptions();

            // The colors go from Color.Yellow to Color.OrangeRed to transparent, the same three
            // stops the fireball uses.
            var colors = new[]
            {
                Color.Yellow, Color.OrangeRed, new Color(0, 0, 0, 0)
            };

            userOptions.ColorGradient = new Gradient(colors);

            // The y force of 7 is the strongest set here and is shared only with blood.
            userOptions.ConstantForce = new Vector2(0, 7f);
            userOptions.GraphicInfo = ContentLoader.GetGraphicsInfo("sparkle");
            SparkSystem.UserData.Add(userOptions);

            SparkParticlePrototype = new Particle();
            SparkParticlePrototype.AnimationFrame = 0;
            SparkParticlePrototype.AngularVelocity = 0.0f;
            SparkParticlePrototype.MaxLife = 20;
            // Scale 0.075 is the smallest prototype scale in this class, and MaxLife 20 ties with
            // the ring explosion for the shortest life.
            SparkParticlePrototype.Scale = 0.075f;
            SparkParticlePrototype.Rotation = 0;

            SparkSettings = new EmitterSettings();
            SparkSettings.EmitTime = 0.25f;
            SparkSettings.NumbParticlesMin = 2;
            SparkSettings.NumbParticlesMax = 3;
            SparkSettings.VelocityMin = 1.5f;
            SparkSettings.VelocityMax = 3.5f;
            SparkSettings.EmitVariationMax = MathHelper.TwoPi;
            SparkSettings.EmitVariationMin = 0f;
            // The ±1 angular velocity range is twenty times fire's ±0.05.
            SparkSettings.AngularVelocityMax = 1f;
            SparkSettings.AngularVelocityMin = -1f;

            GenericSparkEmitter = new PointEmitter();
            GenericSparkEmitter.ParticleSystem = SparkSystem;
            GenericSparkEmitter.Prototype = SparkParticlePrototype;
            GenericSparkEmitter.EmitterSettings = SparkSettings;
        }

        /// <summary>
        /// Blood takes no gradient. Its colors come from Color0 and Color1, which are both white.
        /// </summary>
        private static void InitBlood()
        {
            // The system is built with null graphics info, and the options set no GraphicInfo
            // either.
            BloodSystem = new ParticleSystem(null);

            BloodSystem.AnimationScale = 1f;

            BloodSystem.OnParticleUpdate.Add(ParticleSystem.DelayedFadeToAlpha);
            BloodSystem.OnParticleUpdate.Add(ParticleSystem.ParticleForceEffect);
            BloodSystem.OnParticleUpdate.Add(ParticleSystem.ParticleRotateToVelocity);

            var userOptions = new ParticleSystem.DefaultUserOptions();
            userOptions.Color0 = Color.White;
            userOptions.Color1 = Color.White;
            userOptions.ConstantForce = new Vector2(0, 7f);
            BloodSystem.UserData.Add(userOptions);

            BloodParticlePrototype = new Particle();
            BloodParticlePrototype.AnimationFrame = 0;
            BloodParticlePrototype.AngularVelocity = 0.0f;
            // MaxLife 150 ties with smoke for the longest life in this class.
            BloodParticlePrototype.MaxLife = 150;
            BloodParticlePrototype.Scale = 0.25f;
            BloodParticlePrototype.Rotation = 0;

            BloodSettings = new EmitterSettings();
            BloodSettings.EmitTime = 0.25f;
            BloodSettings.NumbParticlesMin = 10;
            BloodSettings.NumbParticlesMax = 15;
            // Speeds of 0.5 to 1.5 match fire's range, but each emission gives 10 to 15 particles.
            BloodSettings.VelocityMin = .5f;
            BloodSettings.VelocityMax = 1.5f;
            BloodSettings.EmitVariationMax = MathHelper.TwoPi;
            BloodSettings.EmitVariationMin = 0f;

            GenericBloodEmitter = new PointEmitter();
            GenericBloodEmitter.ParticleSystem = BloodSystem;
            (GenericBloodEmitter as PointEmitter).Prototype = BloodParticlePrototype;
            (GenericBloodEmitter as PointEmitter).EmitterSettings = BloodSettings;
        }

        /// <summary>
        /// Sets up smoke. Debris later uses its generic emitter as a child emitter.
        /// </summary>
        private static void InitSmoke()
        {
            SmokeSystem = new ParticleSystem(ContentLoader.GetGraphicsInfo("Particle"));

            SmokeSystem.AnimationScale = 1f;

            SmokeSystem.OnParticleUpdate.Add(ParticleSystem.ParticleDampEffect);
            SmokeSystem.OnParticleUpdate.Add(ParticleSystem.DelayedFadeToAlpha);
            SmokeSystem.OnParticleUpdate.Add(ParticleSystem.ParticleForceEffect);
            // Four OnParticleUpdate callbacks are registered here, the most of any system in this
            // class.
            SmokeSystem.OnParticleUpdate.Add(ParticleSystem.ParticleSizeController);

            var userOptions = new ParticleSystem.DefaultUserOptions();
            // Color.Black is (0,0,0,255), so multiplying by 90 leaves zero channels at zero and
            // clamps alpha at 255, giving opaque black. Color.Gray (128,128,128,255) times 10
            // clamps to opaque white (255,255,255,255).
            userOptions.Color0 = Color.Black * 90;
            userOptions.Color1 = Color.Gray * 10;
            userOptions.AngularDamping = 1.06f;
            userOptions.LinearDamping = 1.07f;
            // SizeEnd 5 is double SizeBegin 2.5, the same ratio as fire.
            userOptions.SizeBegin = 2.5f;
            userOptions.SizeEnd = 5f;
            userOptions.GraphicInfo = ContentLoader.GetGraphicsInfo("Particle");
            SmokeSystem.UserData.Add(userOptions);

            SmokeParticlePrototype = new Particle();
            SmokeParticlePrototype.AnimationFrame = 0;
            SmokeParticlePrototype.AngularVelocity = 0.0f;
            SmokeParticlePrototype.MaxLife = 150;
            SmokeParticlePrototype.Scale = 3f;
            SmokeParticlePrototype.Rotation = 0;

            SmokeSettings = new EmitterSettings();
            SmokeSettings.EmitTime = 0.25f;
            // Each emission gives 20 to 30 particles, the largest count set here.
            SmokeSettings.NumbParticlesMin = 20;
            SmokeSettings.NumbParticlesMax = 30;
            SmokeSettings.VelocityMin = 2f;
            SmokeSettings.VelocityMax = 5f;
            // A range of 0 to PiOver4 is a 45-degree spread, an eighth of the full circle the
            // other effects use. EmitDirection is not set here, so it keeps whatever
            // EmitterSettings holds by default.
            SmokeSettings.EmitVariationMax = MathHelper.PiOver4;
            SmokeSettings.EmitVariationMin = 0f;
            SmokeSettings.AngularVelocityMin = -0.1f;
            SmokeSettings.AngularVelocityMax = 0.1f;

            GenericSmokeEmitter = new PointEmitter();
            GenericSmokeEmitter.ParticleSystem = SmokeSystem;
            GenericSmokeEmitter.Prototype = SmokeParticlePrototype;
            GenericSmokeEmitter.EmitterSettings = SmokeSettings;
        }

        /// <summary>
        /// Sets up debris, whose callbacks include ParticleEmitSecondary, and links it to the smoke
        /// emitter.
        /// </summary>
        private static void InitDebris()
        {
            DebrisSystem = new ParticleSystem(null);

            DebrisSystem.AnimationScale = 1f;

            DebrisSystem.OnParticleUpdate.Add(ParticleSystem.DelayedFadeToAlpha);
            DebrisSystem.OnParticleUpdate.Add(ParticleSystem.ParticleForceEffect);
            DebrisSystem.OnParticleUpdate.Add(ParticleSystem.ParticleEmitSecondary);

            var userOptions = new ParticleSystem.DefaultUserOptions();
            userOptions.Color0 = Color.White;
            userOptions.Color1 = Color.White;
            userOptions.LinearDamping = 1.1f;
            userOptions.ConstantForce = new Vector2(0, 0.5f);
            userOptions.numbSecondaries = 1;
            // This line stores whatever GenericSmokeEmitter holds at the moment InitDebris runs.
            // InitSmoke therefore has to run first, or the child emitter stored here is null.
            userOptions.ChildSystemEmitter = GenericSmokeEmitter;
            DebrisSystem.UserData.Add(userOptions);

            DebrisParticlePrototype = new Particle();
            DebrisParticlePrototype.AnimationFrame = 0;
            DebrisParticlePrototype.AngularVelocity = 0.0f;
            DebrisParticlePrototype.MaxLife = 100;
            DebrisParticlePrototype.Scale = 2.5f;
            DebrisParticlePrototype.Rotation = 0;

            DebrisSettings = new EmitterSettings();
            DebrisSettings.EmitTime = 0.25f;
            DebrisSettings.NumbParticlesMin = 10;
            DebrisSettings.NumbParticlesMax = 15;
            // Speeds of 8 to 10 are the fastest set here.
            DebrisSettings.VelocityMin = 8f;
            DebrisSettings.VelocityMax = 10f;
            DebrisSettings.EmitVariationMax = MathHelper.TwoPi;
            DebrisSettings.EmitVariationMin = 0f;

            GenericDebrisEmitter = new PointEmitter();
            GenericDebrisEmitter.ParticleSystem = DebrisSystem;
            (GenericDebrisEmitter as PointEmitter).Prototype = DebrisParticlePrototype;
            (GenericDebrisEmitter as PointEmitter).EmitterSettings = DebrisSettings;
        }

        /// <summary>
        /// Sets up fireballs, which use the spark gradient and the "sparkle" graphic.
        /// </summary>
        private static void InitFireball()
        {
            FireballSystem = new ParticleSystem(ContentLoader.GetGraphicsInfo("sparkle"));

            FireballSystem.AnimationScale = 1f;

            // Only the gradient callback is registered, and the options set nothing beyond the
            // gradient and the graphic.
            FireballSystem.OnParticleUpdate.Add(ParticleSystem.GradientColorController);

            var userOptions = new ParticleSystem.DefaultUserOptions();
            var colors = new[]
            {
                Color.Yellow, Color.OrangeRed, new Color(0, 0, 0, 0)
            };

            userOptions.ColorGradient = new Gradient(colors);

            userOptions.GraphicInfo = ContentLoader.GetGraphicsInfo("sparkle");
            FireballSystem.UserData.Add(userOptions);

            FireballParticlePrototype = new Particle();
            FireballParticlePrototype.AnimationFrame = 0;
            FireballParticlePrototype.AngularVelocity = 0.0f;
            // MaxLife 90 lies between dirt's 60 and smoke's 150.
            FireballParticlePrototype.MaxLife = 90;
            FireballParticlePrototype.Scale = 2f;
            FireballParticlePrototype.Rotation = 0;

            FireballSettings = new EmitterSettings();
            FireballSettings.EmitTime = 0.05f;
            FireballSettings.NumbParticlesMin = 3;
            FireballSettings.NumbParticlesMax = 6;
            // Speeds of 6.5 to 8 are second only to debris.
            FireballSettings.VelocityMin = 6.5f;
            FireballSettings.VelocityMax = 8f;
            FireballSettings.EmitVariationMin = 0f;
            FireballSettings.EmitVariationMax = MathHelper.TwoPi;
            FireballSettings.EmitDirection = 0f;

            FireballEmitter = new PointEmitter();
            FireballEmitter.ParticleSystem = FireballSystem;
            (FireballEmitter as PointEmitter).Prototype = FireballParticlePrototype;
            (FireballEmitter as PointEmitter).EmitterSettings = FireballSettings;
        }

        /// <summary>
        /// Sets up snow. This method creates only the system and its options, with no prototype,
        /// settings or emitter.
        /// </summary>
        private static void InitSnow()
        {
            SnowSystem = new ParticleSystem(null);

            SnowSystem.AnimationScale = 1f;
            SnowSystem.OnParticleUpdate.Add(ParticleSystem.DelayedFadeToAlpha);
            SnowSystem.OnParticleUpdate.Add(ParticleSystem.ScaleToVelocityController);

            var userOptions = new ParticleSystem.DefaultUserOptions();
            userOptions.Color0 = Color.White;
            userOptions.Color1 = Color.White;
            userOptions.GraphicInfo = ContentLoader.GetGraphicsInfo("Particle");
            // ScaleVelocityRatio 1 here, compared with 0.8 for both ash option sets.
            userOptions.ScaleVelocityRatio = 1f;

            SnowSystem.UserData.Add(userOptions);
        }

        /// <summary>
        /// Sets up ash, the only system here that adds two option sets and registers callbacks on
        /// OnParticleAdd as well as OnParticleUpdate.
        /// </summary>
        private static void InitAsh()
        {
            AshSystem = new ParticleSystem(null);

            AshSystem.AnimationScale = 1f;
            AshSystem.OnParticleUpdate.Add(ParticleSystem.DelayedFadeToAlpha);
            AshSystem.OnParticleUpdate.Add(ParticleSystem.ScaleToVelocityController);
            AshSystem.OnParticleAdd.Add(ParticleSystem.ParticleProfileController);
            AshSystem.OnParticleAdd.Add(ParticleSystem.RandomParticleRotation);

            // The grey set is added to UserData before the orange set. Only the grey set receives
            // ForceProfile -1 and ProfileProbability 0.1.
            var userOptions0 = new ParticleSystem.DefaultUserOptions();
            var userOptions1 = new ParticleSystem.DefaultUserOptions();
            userOptions0.Color0 = new Color(190, 190, 190, 255);
            userOptions0.Color1 = new Color(190, 190, 190, 255);
            userOptions0.ScaleVelocityRatio = 0.8f;

            userOptions0.ForceProfile = -1;
            userOptions0.ProfileProbability = 0.1f;

            // (255,190,0,255) is an opaque orange-yellow, used for both Color0 and Color1.
            userOptions1.Color0 = new Color(255, 190, 0, 255);
            userOptions1.Color1 = new Color(255, 190, 0, 255);
            userOptions1.ScaleVelocityRatio = 0.8f;

            AshSystem.UserData.Add(userOptions0);
            AshSystem.UserData.Add(userOptions1);
        }

        /// <summary>
        /// Sets up the ring explosion, which has a public prototype and no emitter.
        /// </summary>
        private static void InitRingExplosion()
        {
            RingExplosionSystem = new ParticleSystem(ContentLoader.GetGraphicsInfo("Particle"));

            RingExplosionSystem.AnimationScale = 1f;

            RingExplosionSystem.OnParticleUpdate.Add(ParticleSystem.GradientColorController);
            RingExplosionSystem.OnParticleUpdate.Add(ParticleSystem.ParticleSizeController);

            var userOptions = new ParticleSystem.DefaultUserOptions();
            // These are the same four stops as fire: transparent, (255,200,0,255), (255,0,0,255),
            // then transparent.
            var colors = new[]
            {
                new Color(255, 0, 0) * 0,
                new Color(255, 10, 0) * 20,
                new Color(255, 0, 0) * 10,
                new Color(0, 0, 0, 0)
            };
            userOptions.ColorGradient = new Gradient(colors);

            userOptions.GraphicInfo = ContentLoader.GetGraphicsInfo("bc");
            // SizeEnd 2.5 is about 8.3 times SizeBegin 0.3.
            userOptions.SizeBegin = 0.3f;
            userOptions.SizeEnd = 2.5f;
            RingExplosionSystem.UserData.Add(userOptions);

            // Scale is not set, so it keeps whatever Particle starts with.
            RingExplosionParticlePrototype = new Particle();
            RingExplosionParticlePrototype.AnimationFrame = 0;
            RingExplosionParticlePrototype.AngularVelocity = 0.0f;
            RingExplosionParticlePrototype.MaxLife = 20;
            RingExplosionParticlePrototype.Rotation = 0;
        }

        /// <summary>
        /// Sets up the flare explosion, which uses the "ParticleSplosion" graphic for both the
        /// system and its options.
        /// </summary>
        private static void InitFlareExplosion()
        {
            FlareExplosionSystem = new ParticleSystem(ContentLoader.GetGraphicsInfo("ParticleSplosion"));

            FlareExplosionSystem.AnimationScale = 1f;

            FlareExplosionSystem.OnParticleUpdate.Add(ParticleSystem.GradientColorController);
            FlareExplosionSystem.OnParticleUpdate.Add(ParticleSystem.ParticleSizeController);

            var userOptions = new ParticleSystem.DefaultUserOptions();
            // Times 0 gives (0,0,0,0). Times 240 clamps to opaque white (255,255,255,255). The
            // last three stops are fully transparent, so three of the five stops are clear.
            var colors = new[]
            {
                new Color(255, 255, 255) * 0,
                new Color(255, 255, 255) * 240,
                new Color(0, 0, 0, 0),
                new Color(0, 0, 0, 0),
                new Color(0, 0, 0, 0),
            };
            userOptions.ColorGradient = new Gradient(colors);

            userOptions.GraphicInfo = ContentLoader.GetGraphicsInfo("ParticleSplosion");
            // SizeBegin and SizeEnd are both 3.
            userOptions.SizeBegin = 3f;
            userOptions.SizeEnd = 3f;
            FlareExplosionSystem.UserData.Add(userOptions);

            FlareExplosionParticlePrototype = new Particle();
            FlareExplosionParticlePrototype.AnimationFrame = 0;
            FlareExplosionParticlePrototype.AngularVelocity = 0.0f;
            // MaxLife 30 matches dust. As with the ring explosion, Scale is left unset.
            FlareExplosionParticlePrototype.MaxLife = 30;
            FlareExplosionParticlePrototype.Rotation = 0;
        }
    }
}
