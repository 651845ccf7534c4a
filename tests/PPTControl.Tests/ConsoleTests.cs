/*
 * Starts each console build as its own process under mono and checks its standard output and exit
 * code, then runs single commands through a Session. The theory uses a deck path that need not
 * exist, since only Play.test is sent.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Office.Interop.PowerPoint;
using Xunit;

namespace PPTControl.Tests
{
    public class ConsoleTests
    {
        [Theory]
        [InlineData("PPTControl.NodeConsole35.exe")]
        [InlineData("PPTControl.NodeConsole.exe")]
        public void TheConsoleStartsWithADeckPathAndStopsWithoutOne(string console)
        {
            string exe = Path.Combine(Path.GetDirectoryName(typeof(ConsoleTests).Assembly.Location), console);
            var info = new ProcessStartInfo("mono", "\"" + exe + "\" deck.pptx")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (Process started = Process.Start(info))
            {
                // Each command ends with a newline; "exit" ends the console after Play.test has
                // been answered.
                started.StandardInput.Write("Play.test\nexit\n");
                string[] lines = started.StandardOutput.ReadToEnd().Split('\n');
                Assert.True(started.WaitForExit(10000));
                Assert.Equal(0, started.ExitCode);
                // The start line comes first, then the reply to Play.test.
                Assert.Contains("info: Start success", lines[0]);
                Assert.Equal("reply:success", lines[1]);
            }
            using (Process closed = Process.Start(info))
            {
                // Standard input that ends without "exit" ends the console too.
                closed.StandardInput.Close();
                bool ended = closed.WaitForExit(10000);
                if (!ended)
                {
                    // Killed, so that a hung console is not left running after the failed test.
                    closed.Kill();
                }
                Assert.True(ended);
            }
            // With no deck path argument the console must refuse to start.
            info.Arguments = "\"" + exe + "\"";
            using (Process stopped = Process.Start(info))
            {
                Assert.DoesNotContain("Start success", stopped.StandardOutput.ReadToEnd());
                Assert.True(stopped.WaitForExit(10000));
                Assert.NotEqual(0, stopped.ExitCode);
            }
        }

        [Fact]
        public void PlayTestAnswersSuccess()
        {
            using (var session = new Session("deck.pptx"))
            {
                Assert.Equal(new[] { "reply:success" }, session.Send("Play.test"));
            }
        }

        [Fact]
        public void LoadOpensTheDeckThroughPowerPointAndStartsItsShow()
        {
            string deck = Session.Deck(0, 0);
            using (var session = new Session(deck))
            {
                // The first load only hands the deck to POWERPNT; Session.Load below sends
                // PPT.load once more without checking its answer, then waits until the deck shows
                // up in Presentations.
                Assert.Equal(new[] { "reply:success" }, session.Send("PPT.load"));
                Presentation pres = session.Load();
                Assert.Equal(deck, pres.FullName);
                Assert.NotNull(pres.SlideShowWindow);
            }
        }

        [Fact]
        public void ExitClosesTheDeckAndEndsPowerPoint()
        {
            // Not in a using block, so that Dispose runs before the lines it causes are read.
            var session = new Session(Session.Deck(0, 0));
            session.Load();
            Session.Drain();
            session.Dispose();
            Assert.Equal(new[] { "event:quit,0,0", "event:close1,0,0", "event:close,0,0" },
                Session.Until(line => line.StartsWith("event:close,")).ToArray());
            Assert.Equal(0, session.App.Presentations.Count);
            // Kill ends POWERPNT a moment after it returns.
            Assert.True(Process.GetProcessById(session.App.HWND).WaitForExit(2000));
        }
    }
}
