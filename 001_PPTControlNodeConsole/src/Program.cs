using PPTControl.Core;
using PPTControl.Core.Function;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using PowerPointApplication = Microsoft.Office.Interop.PowerPoint.Application;
using System.Timers;

namespace PPTControl.NodeConsole
{
    class Program
    {
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr GetWindowThreadProcessId(IntPtr hwnd, out int ID);//通过窗口句柄获取pid

        public static void WaitingForPPTKilled(int procID)
        {
            // A zero id means there is no process to wait for, so nothing is done.
            if (procID != 0)
            {
                // Any failure, such as the process having already exited, is ignored.
                try
                {
                    Process processPPT = Process.GetProcessById(procID);
                    // Gives the process 1500 ms to exit by itself before it is forced to close.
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
