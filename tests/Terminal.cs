using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace StereoStudio.Tests
{
    /// <summary>
    /// Standard input and output for the Guide stand-in: a line is read only once a test gives it.
    /// </summary>
    public class Terminal : TextReader
    {
        readonly BlockingCollection<string> lines = new BlockingCollection<string>();
        readonly StringWriter output = new StringWriter();

        public Terminal()
        {
            Console.SetIn(this);
            Console.SetOut(output);
        }

        public void Answer(string line) { lines.Add(line); }

        public string Output { get { return output.ToString(); } }

        /// <summary>Waits until the game, on its thread or the Guide's, has printed the text.</summary>
        public void WaitFor(string text)
        {
            Assert.True(SpinWait.SpinUntil(() => Output.Contains(text), 5000), Output);
        }

        public override string ReadLine() { return lines.Take(); }
    }
}
