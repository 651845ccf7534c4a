/*
 * Console host that starts PowerPoint, wraps it with the path from the first argument in an RPC
 * service, and passes each stdin line to it until input ends or "exit" is read. A failing command
 * is answered with an error result, and the loop keeps reading. A helper waits briefly for a
 * process to exit, then kills it.
 */
using PPTControl.Core;
using PPTControl.Core.Action;
using PPTControl.Core.Channel;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using PowerPointApplication = Microsoft.Office.Interop.PowerPoint.Application;
using System.Timers;

namespace PPTControl.NodeConsole
{
    class Program
    {
        /// <summary>
        /// Fills ID with the id of the process that owns the window handle.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr GetWindowThreadProcessId(IntPtr hwnd, out int ID);//通过窗口句柄获取pid

        static void Main(string[] args)
        {
            // With no path argument the program throws before PowerPoint starts.
            if (args.Length == 0)
            {
                throw new Exception("请输入参数值path，指出该control要操作的PPT路径");
            }
            using (IRpc rpc = new RpcService(new PowerPointApplication(), args[0]))
            {
                rpc.Listen();
                Console.WriteLine("info: Start success");
                string line;
                // ReadLine returns null once stdin closes, which also ends the loop and disposes
                // the service.
                while ((line = Console.ReadLine()) != null && line != "exit")
                {
                    try
                    {
                        rpc.Excute(line);
                    }
                    catch (Exception ex)
                    {
                        ErrorResult result = new ErrorResult();
                        result.Write(ex.Message);
                        result.Response();
                    }
                }
            }
        }

        public static void WaitingForPPTKilled(int procID)
        {
            // An id of 0 is skipped and no process is looked up.
            if (procID != 0)
            {
                try
                {
                    Process processPPT = Process.GetProcessById(procID);
                    // Allows 1500 ms for a normal exit before Kill; any exception, such as the
                    // process already being gone, is swallowed.
                    if (!processPPT.WaitForExit(1500))
                    {
                        processPPT.Kill();
                    }
                }
                catch (Exception)
                { }
            }
        }

    }
}
