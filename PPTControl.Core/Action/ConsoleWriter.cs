/*
 * Sends output lines to the console through a static queue. Write adds a line under a lock, and a
 * timer started in the static constructor prints at most one queued line every 20 ms. A tick that
 * finds the lock already held skips its turn and the next tick retries.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace PPTControl.Core.Action
{
    public class ConsoleWriter
    {
        static object locker = new object();
        static Queue<String> results = new Queue<string>();
        static Timer t = null;
        static TimerCallback b = null;
        static ConsoleWriter()
        {
            t = new Timer(p =>
            {
                if (results.Count > 0 && Monitor.TryEnter(locker))
                {
                    try
                    {
                        Console.WriteLine(results.Dequeue());
                    }
                    catch (Exception ex)
                    {
                        // A failed write is reported by queueing an error line, which takes the
                        // lock again on the same thread; Monitor allows that.
                        ErrorResult r = new ErrorResult();
                        r.Write(ex.Message);
                        r.Response();
                    }
                    finally 
                    {
                        Monitor.Exit(locker);
                    }
                }
            });
            t.Change(0, 20);
        }

        public static void Write( String result)
        {
            lock (locker)
            {
                results.Enqueue(result);
            }
        }
    }
}
