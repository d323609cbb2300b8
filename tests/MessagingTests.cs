/*
 * Checks that Messaging turns a message and its options into one Guide message box and sends the
 * typed answer to the matching callback. The Guide answers through a task continuation, so
 * callbacks may run on another thread. They record the choice in chosen and set called, and each
 * test waits on called for up to 5000 ms.
 */
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace StereoStudio.Tests
{
    public class MessagingTests
    {
        readonly Terminal terminal = new Terminal();
        readonly ManualResetEventSlim called = new ManualResetEventSlim();
        string chosen;

        List<MessagingOption> Options()
        {
            return new List<MessagingOption>
            {
                new MessagingOption("Purchase", () => { chosen = "Purchase"; called.Set(); }),
                new MessagingOption("Continue", () => { chosen = "Continue"; called.Set(); }),
            };
        }

        [Fact]
        public void TheChosenOptionsCallbackRuns()
        {
            Messaging.Show(MessageBoxIcon.Warning, "Buy it?", Options(), () => { chosen = "cancel"; called.Set(); });
            // BeginShowMessageBox sets its visible flag before returning, so this holds without
            // any answer.
            Assert.True(Guide.IsVisible);
            // A box asked for while this one is open is not shown and must not take over its answer.
            Messaging.Show(MessageBoxIcon.None, "Buy it now?", new List<MessagingOption>
                { new MessagingOption("Later", null), new MessagingOption("Now", () => { chosen = "Now"; called.Set(); }) }, null);
            // ReadChoice turns "2" into index 1, the second option, Continue, and not the blocked
            // box's "Now".
            terminal.Answer("2");
            Assert.True(called.Wait(5000));
            Assert.Equal("Continue", chosen);
            // The icon's name is expected as the title, then the text, then the numbered options.
            Assert.Contains("Warning\nBuy it?\n1. Purchase\n2. Continue\n", terminal.Output.Replace("\r", ""));
        }

        [Fact]
        public void AnEmptyAnswerRunsTheCancelCallback()
        {
            Messaging.Show(MessageBoxIcon.None, "Buy it?", Options(), () => { chosen = "cancel"; called.Set(); });
            // An empty line ends ReadChoice's loop with null, which is expected to run the cancel
            // callback.
            terminal.Answer("");
            Assert.True(called.Wait(5000));
            Assert.Equal("cancel", chosen);
        }

        [Fact]
        public void EmptyMessagesAreIgnoredLongOnesCutAndOnlyOneBoxOpens()
        {
            Messaging.Show(MessageBoxIcon.Error, "");
            Messaging.Show(MessageBoxIcon.Error, "", Options(), null);
            // Neither empty message may open a box or print anything.
            Assert.False(Guide.IsVisible);
            Assert.Equal("", terminal.Output);

            Messaging.Show(MessageBoxIcon.Alert, new string('a', 300));
            // The 300-character text is expected to be cut to 255 characters, with a single Okay
            // button.
            Assert.Contains("Alert\n" + new string('a', 255) + "\n1. Okay\n", terminal.Output.Replace("\r", ""));
            Messaging.Show(MessageBoxIcon.Error, "a second box");
            Assert.DoesNotContain("a second box", terminal.Output);
            terminal.Answer("1");
            // With no callback to wait on, the test polls; the Guide clears its flag in the
            // continuation after the answer is read.
            SpinWait.SpinUntil(() => !Guide.IsVisible, 5000);
            Assert.False(Guide.IsVisible);
        }
    }
}
