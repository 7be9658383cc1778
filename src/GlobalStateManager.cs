/*
 * Keeps the game's screens on a stack where only the top state is updated and drawn. Load builds
 * the menu and overlay states and wires each button to Push, Pop, PopToTitle or ExitGame, so
 * pressing buttons moves through the title, the intro and the main game. Load pushes nothing, so
 * some state has to be pushed before Update or Draw, because Peek on an empty Stack throws.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using AAITD.States;
using AAITD.Objects;
using AAITD.Ships;
using AAITD.Content;

namespace AAITD
{
    public static class GlobalStateManager
    {
        public static ExpositionState introState { get; set; }

        public static MenuState pauseState { get; set; }

        public static MenuState titleState { get; set; }

        public static MenuState gameOverState { get; set; }

        public static MenuState transitionState { get; set; }

        /// <summary>
        /// The top of the stack is the active state; states below it are kept but are not updated
        /// or drawn.
        /// </summary>
        static Stack<GameState> states = new Stack<GameState>();

        public static void Load()
        {
            // The title's Start pushes this intro, and the intro's Start pushes a new MainState on
            // each press, so each run gets a fresh game state.
            introState = new ExpositionState(
          "IntroTest", new List<Button>
            { 
                new Button(true,
                    "Start Game",
                    new Vector2(585, 460),
                    new Button.PressEventHandler(() => GlobalStateManager.Push(new MainState())),
                    false)
            });
            titleState = new MenuState(new List<Button>
            { 
                new Button(true,
                    "Start Game",
                    new Vector2(585, 460),
                    new Button.PressEventHandler(() => GlobalStateManager.Push(introState)),
                    true),
                new Button(false,
                    "Exit",
                    new Vector2(615, 510),
                    new Button.PressEventHandler(() => GlobalStateManager.ExitGame()),
                    true)
            },
                ContentLoader.GetTexture("titlescreen"));

            // Resume pops this overlay to return to the state beneath it, and Quit unwinds to the
            // bottom state.
            pauseState = new EndState(new List<Button>
            { 
                new Button(true,
                    "ResumeButton",
                    new Vector2(608, 450),
                    new Button.PressEventHandler(() => GlobalStateManager.Pop()),
                    true),
                new Button(false,
                    "QuitButton",
                    new Vector2(608, 500),
                    new Button.PressEventHandler(() => GlobalStateManager.PopToTitle()),
                    true)
            },
                null,
                Color.Gray);

            gameOverState = new EndState(new List<Button>
            {
                new Button(false,
                    "Return to Title Screen",
                    new Vector2(608, 450),
                    new Button.PressEventHandler(() => GlobalStateManager.PopToTitle()),
                    false)
            },
                null,
                Color.White);

            // Like the game over overlay it has a single button; Next Level only pops the overlay,
            // leaving the state under it to continue.
            transitionState = new EndState(new List<Button>
            {
                new Button(false,
                    "Next Level",
                    new Vector2(608, 450),
                    new Button.PressEventHandler(() => GlobalStateManager.Pop()),
                    false)
            },
                null,
                Color.White);
        }

        public static void Push(GameState state)
        {
            states.Push(state);
        }

        public static void Pop()
        {
            states.Pop();
        }

        /// <summary>
        /// Pops down to the bottom state, taken to be the title screen, then clears game objects
        /// and resets level generation. On an empty stack the loop never ends.
        /// </summary>
        public static void PopToTitle()
        {
            // Pops until one state remains: with four states on the stack it pops three.
            for (int i = states.Count; i != 1; i--)
                states.Pop();
            // Game objects live in MainState's static lists, so they outlive the popped states and
            // must be cleared here.
            ClearShit();
            LevelFactory.Reset();
        }

        public static GameState Peek()
        {
            return states.Peek();
        }

        public static void ExitGame()
        {
            Environment.Exit(0);
        }

        public static void Update(float delta)
        {
            Peek().Update(delta);
        }

        public static void Draw(SpriteBatch batch)
        {
            Peek().Draw(batch);
        }

        /// <summary>
        /// Objects are taken out of the physics world first, then the lists are emptied.
        /// </summary>
        public static void ClearShit()
        {
            // Each list is walked before it is cleared because the physics world holds its own
            // references in enabledObjects; clearing only the lists would leave those objects
            // registered.
            foreach (Ship ship in MainState.Ships)
            {
                MainState.world.enabledObjects.Remove(ship);
            }

            foreach (Projectile projectile in MainState.Projectiles)
            {
                MainState.world.enabledObjects.Remove(projectile);
            }

            foreach (Module module in MainState.Debris)
            {
                MainState.world.enabledObjects.Remove(module);
            }

            MainState.Ships.Clear();
            MainState.Projectiles.Clear();
            MainState.Debris.Clear();
        }
    }
}
