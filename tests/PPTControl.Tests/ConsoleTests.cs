using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.Office.Interop.PowerPoint;
using PPTControl.Core.Channel;
using Xunit;

namespace PPTControl.Tests
{
    public class ConsoleTests
    {
        /// <summary>
        /// Sends one command as Main does and returns the lines written up to its answer.
        /// </summary>
        static List<string> Send(IRpc rpc, string command)
        {
            var output = new StringWriter();
            Console.SetOut(output);
            rpc.Excute(command);
            var watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < 5000)
            {
                string text = output.ToString();
                if (text.Contains("reply:") || text.Contains("error:"))
                {
                    break;
                }
                Thread.Sleep(20);
            }
            return new List<string>(output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
        }

        [Fact]
        public void PlayTestAnswersSuccess()
        {
            var rpc = new RpcService(new Application(), "deck.pptx");
            rpc.Listen();
            Assert.Equal(new[] { "reply:success" }, Send(rpc, "Play.test"));
        }
    }
}
