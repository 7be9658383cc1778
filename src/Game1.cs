using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AAITD.Content;
using AAITD.Particles;

namespace AAITD
{
    /// <summary>
    /// The game: loads the shared content and screens, then drives the state stack every frame.
    /// </summary>
    public class Game1 : Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;

        /// <summary>
        /// Font the menus draw their button text with.
        /// </summary>
        public static SpriteFont Debug;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            // Camera puts the player at the centre of a 1280x720 view.
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            Content.RootDirectory = "Content";
            IsMouseVisible = true;
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            ContentLoader.Initialize(Services);
            Debug = ContentLoader.GetFont("DebugFont");
            ParticleManager.Initialize();
            GlobalStateManager.Load();
            GlobalStateManager.Push(GlobalStateManager.titleState);
        }

        protected override void Update(GameTime gameTime)
        {
            Input.Update();
            GlobalStateManager.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            GlobalStateManager.Draw(spriteBatch);
            base.Draw(gameTime);
        }
    }
}
