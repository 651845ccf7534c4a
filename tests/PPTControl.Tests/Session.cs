using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Text;
using System.Threading;
using Microsoft.Office.Interop.PowerPoint;
using PPTControl.Core.Action;
using PPTControl.Core.Channel;

namespace PPTControl.Tests
{
    /// <summary>
    /// Joins a stand-in Application and an RpcService as the consoles' Main does, sends commands as
    /// Main does and reads the lines written on standard output.
    /// </summary>
    sealed class Session : IDisposable
    {
        static readonly LineWriter output = new LineWriter();
        public readonly Application App = new Application();
        public readonly RpcService Rpc;

        public Session(string deck)
        {
            Rpc = new RpcService(App, deck);
            Rpc.Listen();
            Drain();
        }

        /// <summary>
        /// Reads the lines that are in ConsoleWriter's queue, earlier tests' among them, and returns
        /// them up to a closing "drained".
        /// </summary>
        public static List<string> Drain()
        {
            Console.SetOut(output);
            ConsoleWriter.Write("drained");
            return Until(line => line == "drained");
        }

        /// <summary>
        /// Makes a .pptx whose slides have the given numbers of click effects.
        /// </summary>
        public static string Deck(params int[] clicks)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pptx");
            using (Package package = Package.Open(path, FileMode.Create))
            {
                for (int i = 0; i < clicks.Length; i++)
                {
                    PackagePart part = package.CreatePart(new Uri("/ppt/slides/slide" + (i + 1) + ".xml", UriKind.Relative), "application/xml");
                    using (var writer = new StreamWriter(part.GetStream()))
                    {
                        writer.Write("<p:sld xmlns:p=\"http://schemas.openxmlformats.org/presentationml/2006/main\"><p:timing>"
                            + string.Concat(Enumerable.Repeat("<p:cTn nodeType=\"clickEffect\"/>", clicks[i]).ToArray()) + "</p:timing></p:sld>");
                    }
                }
            }
            return path;
        }

        /// <summary>
        /// Sends a command as Main does and returns the lines written up to its answer.
        /// </summary>
        public List<string> Send(string command)
        {
            try
            {
                Rpc.Excute(command);
            }
            catch (Exception ex)
            {
                ErrorResult result = new ErrorResult();
                result.Write(ex.Message);
                result.Response();
            }
            return Until(line => line.StartsWith("reply:") || line.StartsWith("error:"));
        }

        /// <summary>
        /// Waits, five seconds at most, for a line that ends the wait, and returns the lines written
        /// since the last call.
        /// </summary>
        public static List<string> Until(Func<string, bool> last)
        {
            WaitFor(() => output.Lines().Any(last));
            return output.Take();
        }

        static void WaitFor(Func<bool> done)
        {
            var watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < 5000)
            {
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Sends PPT.load and waits for the deck that POWERPNT hands over.
        /// </summary>
        public Presentation Load()
        {
            Send("PPT.load");
            WaitFor(() => App.Presentations.Count > 0);
            return App.Presentations.Cast<Presentation>().FirstOrDefault();
        }

        public void Dispose()
        {
            Rpc.Dispose();
        }

        /// <summary>
        /// Keeps each line written whole, so that a line is never read half written.
        /// </summary>
        sealed class LineWriter : TextWriter
        {
            readonly List<string> lines = new List<string>();

            public override Encoding Encoding
            {
                get { return Encoding.UTF8; }
            }

            public override void WriteLine(string value)
            {
                lock (lines)
                {
                    lines.Add(value);
                }
            }

            public List<string> Lines()
            {
                lock (lines)
                {
                    return new List<string>(lines);
                }
            }

            /// <summary>
            /// Returns the lines written since the last call.
            /// </summary>
            public List<string> Take()
            {
                lock (lines)
                {
                    List<string> taken = new List<string>(lines);
                    lines.Clear();
                    return taken;
                }
            }
        }
    }
}
