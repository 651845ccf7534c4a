/*
 * Finds the main-window title of a running POWERPNT process, brings the window with that title to
 * the foreground and returns the title.
 */
using System;
using System.Runtime.InteropServices;
namespace PPTControl.Core.Utils
{
    public class WindowsUtils
    {
        [DllImport("user32.dll")]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        [DllImport("User32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        public static string ShowPowerPointView()
        {
            string viewName = getPowerPointViewName();
            // An empty title would match an unrelated untitled window, so nothing is brought forward.
            if (viewName != "")
            {
                var handle = FindWindow(null, viewName);
                SetForegroundWindow(handle);
            }
            return viewName;
        }

        /// <summary>
        /// Scans every process; each POWERPNT process overwrites the result, so the last one in
        /// enumeration order wins. The result is an empty string when none is running.
        /// </summary>
        static string getPowerPointViewName()
        {
            var processArr = System.Diagnostics.Process.GetProcesses();
            string viewName = "";
            for (int i = 0; i < processArr.Length; i++)
            {
                if (processArr[i].ProcessName.Equals("POWERPNT"))
                {
                    viewName = processArr[i].MainWindowTitle;
                }
                if (processArr[i].MainWindowTitle.StartsWith("PowerPoint") && processArr[i].ProcessName.Equals("POWERPNT"))
                {
                    viewName = processArr[i].MainWindowTitle;
                } 
            }
            return viewName;
        }
    }
}
