/*
 * One test returns to the title, checks its two buttons, and presses Start to check that the intro
 * is shown. It then pops the intro.
 */
using Xunit;
using AAITD.States;

namespace AAITD.Tests
{
    [Collection("Game")]
    public class TitleTests
    {
        readonly GameFixture game;
        public TitleTests(GameFixture game) { this.game = game; }

        [Fact]
        public void StartsOnTheTitleWhoseStartButtonShowsTheIntro()
        {
            game.Run(() =>
            {
                // Popping to the title first means the check works whatever state earlier tests in
                // the shared fixture left behind.
                GlobalStateManager.PopToTitle();
                Assert.Same(GlobalStateManager.titleState, GlobalStateManager.Peek());
                Assert.Equal(new[] { "Start Game", "Exit" }, GlobalStateManager.titleState.buttons.ConvertAll(b => b.displayName));
                Assert.True(GlobalStateManager.titleState.buttons[0].isActive);

                GlobalStateManager.titleState.buttons[0].onButtonPress();
                Assert.Same(GlobalStateManager.introState, GlobalStateManager.Peek());
                // Popping the intro leaves the title on top for later tests.
                GlobalStateManager.Pop();
            });
        }
    }
}
