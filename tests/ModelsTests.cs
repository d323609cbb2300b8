/*
 * Drives the model viewer through scripted input and checks the game's named fields. The tests
 * cover the trial and full model counts, camera turning and zoom limits, the stereo toggle, stereo
 * settings reaching the effect, the held controls screen and the ways back to the menu. Each test
 * reaches the models through ToModels, chains its steps and expects Run to return true. Purchase
 * offers appear as Guide message boxes, which the test reads and answers through terminal.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace StereoStudio.Tests
{
    public class ModelsTests
    {
        readonly Terminal terminal = new Terminal();

        [Fact]
        public void TheTrialStopsAtTheThirdModelAndOffersThePurchase()
        {
            Play play = new Play();
            // Enter and A each advance one model, from 0 to 2. The next Enter at index 2 is
            // expected to stay there and open the purchase offer instead.
            play.ToModels()
                .Then(() => Assert.Equal(0, play.Get<int>("models.cindex")))
                .Key(Keys.Enter).Button(Buttons.A)
                .Then(() => Assert.Equal(2, play.Get<int>("models.cindex")))
                .Key(Keys.Enter)
                .Then(() =>
                {
                    Assert.Equal(2, play.Get<int>("models.cindex"));
                    terminal.WaitFor("The demo version only features 3 models.");
                    terminal.Answer("2"); // Continue
                    Assert.True(System.Threading.SpinWait.SpinUntil(() => !Guide.IsVisible, 5000)); // closed before the next offer
                })
                .Key(Keys.Back).Button(Buttons.B)
                .Then(() => Assert.Equal(0, play.Get<int>("models.cindex")))
                .Key(Keys.Back)
                .Then(() =>
                {
                    // Back and B walk from 2 back to 0. Back at index 0 is then expected to stay
                    // there and open the offer a second time.
                    Assert.Equal(0, play.Get<int>("models.cindex"));
                    // The second box's title, Information, must directly follow the first box's
                    // last button line, so nothing was printed between the two boxes. The empty
                    // answer then cancels it.
                    terminal.WaitFor("2. Continue\nInformation\nThe demo version"); // the second offer
                    terminal.Answer("");
                })
                .Then(() => Assert.True(System.Threading.SpinWait.SpinUntil(() => !Guide.IsVisible, 5000)));
            Assert.True(play.Run());
        }

        [Fact]
        public void TheFullEditionWrapsThroughAll36Models()
        {
            // Set before the Play is created. The 36 models, indices 0 to 35, wrap both ways: Back
            // goes from 0 to 35 and Enter from 35 to 0.
            Guide.IsTrialMode = false;
            Play play = new Play();
            play.ToModels()
                .Key(Keys.Back)
                .Then(() => Assert.Equal(35, play.Get<int>("models.cindex")))
                .Key(Keys.Enter)
                .Then(() => Assert.Equal(0, play.Get<int>("models.cindex")));
            Assert.True(play.Run());
            // No offer box is expected to print in the full edition.
            Assert.Equal("", terminal.Output);
        }

        [Fact]
        public void ArrowKeysAndTheRightStickTurnTheModelTheLeftStickZoomsWithinLimitsAndANewModelResetsTheCamera()
        {
            Play play = new Play();
            Vector2 start = Vector2.Zero;
            // Holding Right and then Up for 3 frames each is expected to raise rotation Y and
            // lower rotation X. The right stick at (-1, 1) must then turn both values the other
            // way.
            play.ToModels()
                .Then(() => start = play.Get<Vector2>("models.rotation"))
                .Hold(Keys.Right, 3).Hold(Keys.Up, 3)
                .Then(() =>
                {
                    Vector2 turned = play.Get<Vector2>("models.rotation");
                    Assert.True(turned.Y > start.Y && turned.X < start.X, turned.ToString());
                    start = turned;
                    play.Pad.SetRightStick(new Vector2(-1, 1));
                })
                .Wait(3)
                .Then(() =>
                {
                    Vector2 turned = play.Get<Vector2>("models.rotation");
                    Assert.True(turned.Y < start.Y && turned.X > start.X, turned.ToString());
                    // VirtualGamePad only acts on key changes, so a stick keeps what the test set
                    // until it is set again; each stick is zeroed before the next check.
                    play.Pad.SetRightStick(Vector2.Zero);
                    play.Pad.SetLeftStick(new Vector2(0, 1));
                })
                .Wait(30)
                .Then(() =>
                {
                    // Thirty frames with the stick up zoom in to exactly 800, and fifty frames
                    // down reach exactly 3000. The exact values show that the distance is held
                    // within these limits.
                    Assert.Equal(800, play.Get<float>("cameraDistance"));
                    play.Pad.SetLeftStick(new Vector2(0, -1));
                })
                .Wait(50)
                .Then(() =>
                {
                    Assert.Equal(3000, play.Get<float>("cameraDistance"));
                    play.Pad.SetLeftStick(Vector2.Zero);
                })
                .Key(Keys.Enter)
                .Then(() =>
                {
                    // Moving to the next model is expected to reset the distance to 2000 and the
                    // rotation to (0, π/4).
                    Assert.Equal(2000, play.Get<float>("cameraDistance"));
                    Assert.Equal(new Vector2(0, MathHelper.PiOver4), play.Get<Vector2>("models.rotation"));
                });
            Assert.True(play.Run());
        }

        [Fact]
        public void XTogglesStereoTheButtonAtMostEvery120Ticks()
        {
            Play play = new Play();
            // The X key toggles stereo on each press. The button press right after the key toggles
            // is expected to be ignored, and only the press after Wait(120) switches stereo off.
            play.ToModels()
                .Then(() => Assert.True(play.Get<bool>("stereo")))
                .Key(Keys.X)
                .Then(() => Assert.False(play.Get<bool>("stereo")))
                .Key(Keys.X)
                .Then(() => Assert.True(play.Get<bool>("stereo")))
                .Button(Buttons.X)
                .Then(() => Assert.True(play.Get<bool>("stereo")))
                .Wait(120)
                .Button(Buttons.X)
                .Then(() => Assert.False(play.Get<bool>("stereo")));
            Assert.True(play.Run());
        }

        [Fact]
        public void TheDPadTunesEyeSeparationAndIntensityWithinTheirLimitsAndSendsIntensityToTheEffect()
        {
            Play play = new Play();
            // Holding DPadLeft 80 frames drives eye separation (X) to its floor of 15, and
            // DPadRight lifts it into the range 16 to 45. DPadUp takes intensity (Y) to 1 and
            // DPadDown to its floor of 0.35.
            play.ToModels()
                .Hold(Buttons.DPadLeft, 80)
                .Then(() => Assert.Equal(15f, play.Get<Vector2>("stereoSettings").X))
                .Hold(Buttons.DPadRight, 10)
                .Then(() => Assert.InRange(play.Get<Vector2>("stereoSettings").X, 16f, 45f))
                .Hold(Buttons.DPadUp, 15)
                .Then(() =>
                {
                    Assert.Equal(1f, play.Get<Vector2>("stereoSettings").Y);
                    // EffectWriter gives each float parameter a default of 1, so for an effect it
                    // packs, this check alone cannot show that the value was sent; the 0.35 check
                    // below can.
                    Assert.Equal(1f, play.Get<Effect>("effect").Parameters["Intensity"].GetValueSingle());
                })
                .Hold(Buttons.DPadDown, 70)
                .Then(() =>
                {
                    Assert.Equal(0.35f, play.Get<Vector2>("stereoSettings").Y);
                    Assert.Equal(0.35f, play.Get<Effect>("effect").Parameters["Intensity"].GetValueSingle());
                });
            Assert.True(play.Run());
        }

        [Fact]
        public void TheControlsShowWhileTheYKeyOrButtonIsHeldAndTheSameScreenComesBack()
        {
            Play play = new Play();
            play.ToModels()
                .Then(() => play.Press(Keys.Y, true))
                .Wait(1)
                .Then(() =>
                {
                    Assert.Equal(State.Controls, play.Get<State>("cstate"));
                    Assert.Equal(new Color(48, 48, 48), play.Pixel()); // images/controls
                    play.Press(Keys.Y, false);
                })
                .Wait(1)
                .Then(() =>
                {
                    Assert.Equal(State.Models, play.Get<State>("cstate"));
                    // Buttons.Y is not among the buttons VirtualGamePad's keys drive, so its
                    // Update leaves this Set in place. The change shows a frame later.
                    play.Pad.Set(Buttons.Y, true);
                })
                .Wait(1)
                .Then(() =>
                {
                    Assert.Equal(State.Controls, play.Get<State>("cstate"));
                    play.Pad.Set(Buttons.Y, false);
                })
                .Wait(1)
                .Then(() => Assert.Equal(State.Models, play.Get<State>("cstate")));
            Assert.True(play.Run());
        }

        [Fact]
        public void MStartAndTheBackButtonReturnFromTheModelsToTheMenu()
        {
            Play play = new Play();
            // M returns to the menu, and two Enters go back through the controls screen to the
            // models. The Back button must then return to the menu and hide the models.
            play.ToModels()
                .Key(Keys.M)
                .Then(() => Assert.Equal(State.Menu, play.Get<State>("cstate")))
                .Key(Keys.Enter).Key(Keys.Enter)
                .Button(Buttons.Back)
                .Then(() =>
                {
                    Assert.Equal(State.Menu, play.Get<State>("cstate"));
                    Assert.False(play.Get<bool>("models.visible"));
                });
            Assert.True(play.Run());
        }
    }
}
