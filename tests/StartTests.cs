/*
 * Checks the start screen, the anaglyph shader and the first pad's Start button by running the
 * game through Play and reading its private fields and the back buffer's centre pixel. Steps run
 * in Draw after the game has drawn, so each assertion sees the frame just finished. The anaglyph
 * test draws over that frame with solid red and blue eyes through the game's own targets, effect
 * and batch.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace StereoStudio.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheStartScreenShowsOnceAllContentIsLoaded()
        {
            Play play = new Play();
            play.Then(() =>
            {
                Assert.Equal(State.Startup, play.Get<State>("cstate"));
                Assert.Equal(new Color(24, 32, 80), play.Pixel()); // images/startscreen
                Assert.True(play.Get<bool>("played"));
            });
            Assert.True(play.Run());
        }

        [Fact]
        public void TheAnaglyphEffectCombinesTheLeftEyesRedWithTheRightEyesBlue()
        {
            Play play = new Play();
            Color full = Color.Black, weak = Color.Black;
            play.Then(() =>
            {
                full = Combine(play, 1.0f);
                weak = Combine(play, 0.35f);
            });
            Assert.True(play.Run());
            // At full intensity the left eye's red and the right eye's blue stay near 255 with no
            // green; at 0.35 both channels drop by more than 40.
            Assert.True(full.R > 240 && full.B > 240 && full.G < 10, full.ToString());
            Assert.True(weak.R < full.R - 40 && weak.B < full.B - 40, weak.ToString());
        }

        /// <summary>Both eyes drawn and combined the way StereoStudio.Draw does it.</summary>
        static Color Combine(Play play, float intensity)
        {
            GraphicsDevice device = play.GraphicsDevice;
            RenderTarget2D left = play.Get<RenderTarget2D>("renderLeftTarget");
            RenderTarget2D right = play.Get<RenderTarget2D>("renderRightTarget");
            Effect effect = play.Get<Effect>("effect");
            SpriteBatch batch = play.Get<SpriteBatch>("batch");
            effect.Parameters["Intensity"].SetValue(intensity);
            device.SetRenderTarget(left);
            device.Clear(Color.Red);
            device.SetRenderTarget(right);
            device.Clear(Color.Blue);
            device.SetRenderTarget(null);
            // The left eye goes in texture slot 1 for the effect to sample, while the right eye is
            // the sprite the batch draws through slot 0.
            device.Textures[1] = left;
            // Immediate mode keeps the pass applied below in force for the draw.
            batch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            effect.CurrentTechnique = effect.Techniques["Technique1"];
            effect.CurrentTechnique.Passes[0].Apply();
            batch.Draw(right, device.Viewport.Bounds, Color.White);
            batch.End();
            return play.Pixel();
        }

        [Fact]
        public void TheReleaseOfTheFirstPadsStartOpensTheTrialMenu()
        {
            Play play = new Play();
            // Holding Start across two waited frames keeps the start screen; only the release, one
            // frame later, opens the menu for the first pad as PlayerIndex.One.
            play.Then(() => play.Pad.Set(Buttons.Start, true))
                .Wait(2)
                .Then(() =>
                {
                    Assert.Equal(State.Startup, play.Get<State>("cstate"));
                    Assert.Equal(new Color(24, 32, 80), play.Pixel());
                    play.Pad.Set(Buttons.Start, false);
                })
                .Then(() =>
                {
                    Assert.Equal(State.Menu, play.Get<State>("cstate"));
                    Assert.Equal(PlayerIndex.One, play.Get<PlayerIndex>("cindex"));
                    Assert.True(Guide.IsTrialMode);
                    Assert.True(play.Get<bool>("menu_trial.visible"));
                });
            Assert.True(play.Run());
        }
    }
}
