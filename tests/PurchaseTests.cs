/*
 * Checks the game's purchase offers by driving it through Play's frame queue and answering the
 * Guide's printed prompts through Terminal, which the field creates before each test's game
 * starts. Each test queues its key presses, then one step that waits on the prompts, answers them
 * and checks trial mode, and finally asserts that the game ran every queued step.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace StereoStudio.Tests
{
    public class PurchaseTests
    {
        readonly Terminal terminal = new Terminal();

        [Fact]
        public void WithNoSignedInGamerPurchaseOffersSignInWhichFindsNoProfile()
        {
            Play play = new Play();
            play.ToMenu()
                .Key(Keys.Down).Key(Keys.Enter)
                .Then(() =>
                {
                    // WaitFor spins for up to 5000 ms, so a prompt that never appears fails here
                    // with the printed output.
                    terminal.WaitFor("1. Sign-In\n2. Cancel");
                    terminal.Answer("1");
                    terminal.WaitFor("Sign-in: no profiles exist here");
                    Assert.True(Guide.IsTrialMode);
                });
            Assert.True(play.Run());
        }

        [Fact]
        public void ASignedInGamerAllowedToBuyGetsTheMarketplaceFromTheModelsPurchaseOffer()
        {
            Play play = new Play();
            play.ToModels()
                .Then(() => Gamer.SignedIn.Add(new SignedInGamer(PlayerIndex.One, true)))
                .Key(Keys.Back)
                .Then(() =>
                {
                    terminal.WaitFor("1. Purchase\n2. Continue");
                    terminal.Answer("1");
                    terminal.WaitFor("Marketplace: the store sells nothing here");
                    Assert.True(Guide.IsTrialMode);
                    Assert.DoesNotContain("Sign-In", terminal.Output);
                });
            Assert.True(play.Run());
        }
    }
}
