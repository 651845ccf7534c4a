/*
 * Handles deck-level commands for the presentation at the Rpc's path: load opens it, play starts
 * its slide show, unload closes it, and active brings its running show to the front. Each command
 * finds the deck by scanning Context.App.Presentations for a full-path match that ignores case. It
 * answers with a StringResult holding "success" or an ErrorResult holding a message. load first
 * launches the program that owns the application's window, with the path as an argument. If
 * reading the open decks or the window handle throws, it opens the deck through the automation
 * object instead. Context must be set before any of these methods runs, because every one reads
 * Context.App and Context.Rpc.
 */
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using PPTControl.Core.Action;
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.IO;

namespace PPTControl.Core.Controller
{
    /// <summary>
    /// Registered as "PPT": load, play, unload and active for the deck at Rpc.PresentationPath.
    /// </summary>
    public class PPTController : ControllerBase
    {
        /// <summary>
        /// Used to find the process that owns the presentation program's window.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr GetWindowThreadProcessId(IntPtr hwnd, out int ID);
        
        [Proc("load")]
        public ActionResult load()
        {
            // The path comes from the Rpc settings, not from the request query, so no command in
            // this controller takes a path argument.
            String path = this.Context.Rpc.PresentationPath;
            // A missing file is reported before any interop call.
            if (!File.Exists(path))
            {
                ErrorResult err1 = new ErrorResult();
                err1.Write("Load: can't find the file");
                return err1;
            }
            try
            {
                // Scanning the open decks first means a deck that is already open is refused
                // instead of being opened a second time.
                foreach (Microsoft.Office.Interop.PowerPoint.Presentation p in Context.App.Presentations)
                {
                    // Example: a request path of "C:\Talk.pptx" matches an open deck whose
                    // FullName is "c:\talk.pptx".
                    if (String.Compare(p.FullName, path, true) == 0)
                    {
                        ErrorResult err1 = new ErrorResult();
                        err1.Write("ppt had been loaded");
                        return err1;
                    }
                }
                // Opens the deck by starting the owning program's executable with "/S" and the
                // path; a failure here is printed and answered as an error.
                IntPtr hwnd = new IntPtr(Context.App.HWND);
                int ID = 0;
                // The process ID found from the window handle leads to the executable file to
                // launch, and GetProcessById throws if no process has that ID.
                GetWindowThreadProcessId(hwnd, out ID);
                try
                {
                    Process process = Process.GetProcessById(ID);
                    String name = process.MainModule.FileName;
                    // Process.Start does not wait for the deck to open, so the minimize and
                    // Activate steps below may run before the new deck appears.
                    Process.Start(name, String.Format("/S \"{0}\"", path));
                }
                catch (Exception exp)
                {
                    Console.WriteLine("error:{0}", exp);
                    // This return ends the method here, so a failure to launch never reaches the
                    // outer fallback catch.
                    ErrorResult err = new ErrorResult();
                    err.Write(exp.Message);
                    return err;
                }
            }
            catch
            {
                // The outer catch takes no exception variable, so the error from the scan or from
                // HWND is dropped and only the fallback's own error can be reported.
                try
                {
                    // The new Application object is not kept; the steps that follow use
                    // Context.App.
                    new Application();
                    // The window is made visible before Open, whose arguments here are read-only
                    // false, untitled false and with-window true.
                    Context.App.Visible = MsoTriState.msoCTrue;
                    Context.App.Activate();
                    Context.App.Presentations.Open(path, MsoTriState.msoFalse, MsoTriState.msoFalse, MsoTriState.msoTrue);
                }
                catch (Exception exp)
                {
                    ErrorResult err1 = new ErrorResult();
                    err1.Write(exp.Message);
                    // Written directly to the console, not queued, so it may appear before or
                    // after the error line.
                    Console.WriteLine("advice to open ppt before open nw");
                    return err1;
                }
            }
            // Both paths that succeed end here: the fallback has already opened the deck, but the
            // launch path may still be starting it.
            Context.App.WindowState = Microsoft.Office.Interop.PowerPoint.PpWindowState.ppWindowMinimized;
            Context.App.Activate();
            StringResult rest = new StringResult();
            rest.Write("success");
            return rest;
        }
        
        /// <summary>
        /// Proc names are upper-cased when they are registered and when they are looked up, so
        /// "PLAY" also reaches this method.
        /// </summary>
        [Proc("play")]
        public ActionResult Play()
        {
            // Same flow as PlayController.Play.
            this.Context.App.WindowState = Microsoft.Office.Interop.PowerPoint.PpWindowState.ppWindowMinimized;
            String path = Context.Rpc.PresentationPath;
            foreach (Microsoft.Office.Interop.PowerPoint.Presentation p in Context.App.Presentations)
            {
                if (String.Compare(p.FullName, path, true) == 0)
                {
                    try
                    {
                        // Run starts the show and SlideShowWindow is then read to activate it; an
                        // exception from either step becomes an ErrorResult with its message.
                        p.SlideShowSettings.Run();
                        p.SlideShowWindow.Activate();

                        StringResult rest = new StringResult();
                        rest.Write("success");
                        return rest;
                    }
                    catch (Exception exp)
                    {
                        ErrorResult err = new ErrorResult();
                        err.Write(exp.Message);
                        return err;
                    }
                }
            }
            // This point is reached only when no open deck matches the path.
            ErrorResult err1 = new ErrorResult();
            err1.Write("can't finish the request");
            return err1;
        }
        
        [Proc("unload")]
        public ActionResult unload()
        {
            // This method has no try block, so a COM error from the scan or from Close passes up
            // to the caller as an exception.
            String path = Context.Rpc.PresentationPath;
            foreach (Microsoft.Office.Interop.PowerPoint.Presentation p in Context.App.Presentations)
            {
                if (String.Compare(p.FullName, path, true) == 0)
                {
                    // Closes without saving; only the first matching deck is closed.
                    p.Close();
                    // The success reply is sent after Close returns.
                    StringResult rest = new StringResult();
                    rest.Write("success");
                    return rest;
                }
            }
            ErrorResult err = new ErrorResult();
            err.Write("can't find the ppt file");
            return err;
        }
        
        [Proc("active")]
        public ActionResult Active()
        {
            // The try block covers the whole scan, so any exception while reading the decks or
            // activating the show becomes an ErrorResult.
            try
            {

                String path = Context.Rpc.PresentationPath;
                foreach (Microsoft.Office.Interop.PowerPoint.Presentation p in Context.App.Presentations)
                {
                    if (String.Compare(p.FullName, path, true) == 0)
                    {
                        // A deck open without a running show is reported as "can't find the ppt
                        // file".
                        if (p.SlideShowWindow != null)
                        {
                            StringResult rest = new StringResult();
                            // Activate runs before the success text is written, so an exception
                            // here still ends in the catch below.
                            p.SlideShowWindow.Activate();
                            rest.Write("success");
                            return rest;
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                ErrorResult err = new ErrorResult();
                err.Write(exp.Message);
                return err;
            }
            // This point is reached when no deck matches the path or when the matching deck has no
            // show window.
            ErrorResult err1 = new ErrorResult();
            err1.Write("can't find the ppt file");
            return err1;
        }
    }
}
