/*
 * Drives the game through its menus with scripted keys, pad buttons and stick positions, then
 * checks named game fields after each step. Each test builds a Play, chains its steps from ToMenu
 * and only then calls Run. Every test but the exit test expects Run to return true.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace StereoStudio.Tests
{
    public class MenuTests
    {
        [Fact]
        public void KeysDPadAndStickMoveTheTrialSelectionWrappingAndOnlyTheSelectedItemSpins()
        {
            Play play = new Play();
            // Selection trace: Up wraps 0 to 3, Down wraps 3 back to 0, and DPadDown gives 1. The
            // left stick at (0, -1) is down in XNA's convention and gives 2; at (0, 1) it gives 1.
            // Wait(3) leaves frames for the stick, which GamePad.GetState sees only from the next
            // frame on.
            play.ToMenu()
                .Key(Keys.Up)
                .Then(() => Assert.Equal(3, play.Get<int>("selection")))
                .Then(() =>
                {
                    Menu_Trial menu = play.Get<Menu_Trial>("menu_trial");
                    // Index 3 is Exit, the fourth item of the trial menu, so only its rotation is
                    // expected to have started; the other three are expected to sum to zero.
                    Assert.True(menu.ExitRotation > 0);
                    Assert.Equal(0, menu.ModelRotation + menu.PurchaseRotation + menu.CreditsRotation);
                })
                .Key(Keys.Down)
                .Then(() => Assert.Equal(0, play.Get<int>("selection")))
                .Button(Buttons.DPadDown)
                .Then(() => Assert.Equal(1, play.Get<int>("selection")))
                .Then(() => play.Pad.SetLeftStick(new Vector2(0, -1)))
                .Wait(3)
                .Then(() => Assert.Equal(2, play.Get<int>("selection")))
                .Then(() => play.Pad.SetLeftStick(new Vector2(0, 1)))
                .Then(() => Assert.Equal(1, play.Get<int>("selection")));
            Assert.True(play.Run());
        }

        [Fact]
        public void WhenTheTrialEndsTheFullMenuReplacesItOnceAndWrapsOverThreeItems()
        {
            Play play = new Play();
            // Turning the trial off mid-run is expected to swap the trial menu for the full one
            // and set purchased. With three items, Up wraps 0 to 2, Down wraps 2 back to 0, and
            // the first item then spins.
            play.ToMenu()
                .Then(() => Guide.IsTrialMode = false)
                .Then(() =>
                {
                    Assert.False(play.Get<bool>("menu_trial.visible"));
                    Assert.True(play.Get<bool>("menu_full.visible"));
                    Assert.True(play.Get<bool>("purchased"));
                })
                .Key(Keys.Up)
                .Then(() => Assert.Equal(2, play.Get<int>("selection")))
                .Key(Keys.Down)
                .Then(() => Assert.Equal(0, play.Get<int>("selection")))
                .Then(() => Assert.True(play.Get<Menu_Full>("menu_full").ModelRotation > 0));
            Assert.True(play.Run());
        }

        [Fact]
        public void StartLeadsThroughTheControlsScreenToTheModels()
        {
            Play play = new Play();
            // Enter from the menu is expected to open the controls screen in the Premodels state,
            // and A moves on from it to the models.
            play.ToMenu()
                .Key(Keys.Enter)
                .Then(() =>
                {
                    Assert.Equal(State.Premodels, play.Get<State>("cstate"));
                    Assert.Equal(new Color(48, 48, 48), play.Pixel()); // images/controls
                })
                .Button(Buttons.A)
                .Then(() =>
                {
                    Assert.Equal(State.Models, play.Get<State>("cstate"));
                    Assert.True(play.Get<bool>("models.visible"));
                });
            Assert.True(play.Run());
        }

        [Fact]
        public void CreditsSpinAndBackBOrStartReturnToTheMenu()
        {
            Play play = new Play();
            // Two Downs from 0 select index 2, Credits in the trial order, and Wait(1) gives the
            // credits a frame to move. The test relies on the menu keeping selection 2 after each
            // return, so one Enter reopens the credits before the B and Start checks.
            play.ToMenu()
                .Key(Keys.Down).Key(Keys.Down).Key(Keys.Enter)
                .Wait(1)
                .Then(() =>
                {
                    Assert.Equal(State.Credits, play.Get<State>("cstate"));
                    Credits credits = play.Get<Credits>("credits");
                    Assert.True(credits.circlePosition > 0 && credits.TextBPosition < 0 && credits.TextReactionPosition < 0);
                })
                .Key(Keys.Back)
                .Then(() => Assert.Equal(State.Menu, play.Get<State>("cstate")))
                .Key(Keys.Enter)
                .Button(Buttons.B)
                .Then(() => Assert.Equal(State.Menu, play.Get<State>("cstate")))
                .Key(Keys.Enter)
                .Button(Buttons.Start)
                .Then(() =>
                {
                    Assert.Equal(State.Menu, play.Get<State>("cstate"));
                    Assert.False(play.Get<bool>("credits.visible"));
                    Assert.True(play.Get<bool>("menu_trial.visible"));
                });
            Assert.True(play.Run());
        }

        [Fact]
        public void ExitQuitsTheGame()
        {
            Play play = new Play();
            // Up selects Exit at index 3 and Enter quits; Run is expected to return false here,
            // unlike in every other test.
            play.ToMenu().Key(Keys.Up).Key(Keys.Enter).Wait(5);
            Assert.False(play.Run());
        }

        [Fact]
        public void MusicStartsOnTheMenuAndTheLeftShoulderTogglesItAtMostEvery30Ticks()
        {
            Play play = new Play();
            // The first Wait(30) lets the toggle's spacing pass. The first press then stops the
            // music, the second press right after it is ignored, and after another 30 ticks the
            // third press starts the music again.
            play.ToMenu()
                .Then(() => Assert.True(play.Get<Sound>("music").Playing))
                .Wait(30)
                .Button(Buttons.LeftShoulder)
                .Then(() => Assert.False(play.Get<Sound>("music").Playing))
                .Button(Buttons.LeftShoulder)
                .Then(() => Assert.False(play.Get<Sound>("music").Playing))
                .Wait(30)
                .Button(Buttons.LeftShoulder)
                .Then(() => Assert.True(play.Get<Sound>("music").Playing));
            Assert.True(play.Run());
        }
    }
}
