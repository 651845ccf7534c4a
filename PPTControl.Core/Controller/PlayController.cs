/*
 * Drives the slide show of the deck at the Rpc's presentation path. play starts the show, next and
 * previous step through it, goto jumps to the slide named by the "index" query value, and test
 * replies without touching the application. Each command finds the deck by scanning
 * Context.App.Presentations for a full-path match that ignores case. The navigation commands also
 * need a show window with a view. Each result is a StringResult holding "success" or an
 * ErrorResult holding a message, and exceptions are caught and turned into their message text.
 * Here a missing show leads to the "isn`t in the show window" reply, while PPT.play's path check
 * leads to "can't finish the request".
 */
using Microsoft.Office.Core;
using PPTControl.Core.Action;
using System;
using System.Linq;

namespace PPTControl.Core.Controller
{
    /// <summary>
    /// Registered as "Play"; its play command duplicates PPT.play.
    /// </summary>
    public class PlayController : ControllerBase
    {
        /// <summary>
        /// test reads nothing from Context, so it replies "success" even when no deck is open.
        /// </summary>
        [Proc("test")]
        public StringResult Test()
        {
            StringResult rest = new StringResult();
            rest.Write("success");
            return rest;
        }
        [Proc("play")]
        public ActionResult Play()
        {
            // Minimizes the editor window so the show window is in front.
            this.Context.App.WindowState = Microsoft.Office.Interop.PowerPoint.PpWindowState.ppWindowMinimized;
            String path = Context.Rpc.PresentationPath;
            foreach (Microsoft.Office.Interop.PowerPoint.Presentation p in Context.App.Presentations)
            {
                // Decks are matched by full path, ignoring case; the first match decides the
                // reply.
                if (String.Compare(p.FullName, path, true) == 0)
                {
                    try
                    {
                        // The show must be started by Run before SlideShowWindow can be activated;
                        // an exception from either step becomes an ErrorResult below.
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
        
        [Proc("next")]
        public ActionResult Next()
        {
            try
            {

                String path = Context.Rpc.PresentationPath;
                foreach (Microsoft.Office.Interop.PowerPoint.Presentation p in Context.App.Presentations)
                {
                    if (String.Compare(p.FullName, path, true) == 0)
                    {
                        // Without a running show this falls through to the "isn`t in the show
                        // window" error.
                        if (p.SlideShowWindow != null && p.SlideShowWindow.View != null)
                        {
                            // View.Next moves the show forward by one step, which may be the next
                            // animation and not a whole slide.
                            p.SlideShowWindow.View.Next();
                            StringResult rest = new StringResult();
                            rest.Write("success");
                            return rest;
                        }
                    }
                }
                // The same reply covers both cases: no deck matches the path, or the matching deck
                // has no running show.
                ErrorResult err = new ErrorResult();
                err.Write("the ppt isn`t in the show window");
                return err;
            }
            catch (Exception exp)
            {
                // COM errors, such as reading SlideShowWindow on a deck with no running show, are
                // answered with the exception's message.
                ErrorResult err = new ErrorResult();
                err.Write(exp.Message);
                return err;
            }
        }
        
        [Proc("previous")]
        public ActionResult Previous()
        {
            try
            {
                String path = Context.Rpc.PresentationPath;
                foreach (Microsoft.Office.Interop.PowerPoint.Presentation p in Context.App.Presentations)
                {
                    if (String.Compare(p.FullName, path, true) == 0)
                    {
                        if (p.SlideShowWindow != null && p.SlideShowWindow.View != null)
                        {
                            // View.Previous moves the show back by one step and follows the same
                            // checks and replies as Next.
                            p.SlideShowWindow.View.Previous();

                            StringResult rest = new StringResult();
                            rest.Write("success");
                            return rest;
                        }
                    }
                }
                ErrorResult err = new ErrorResult();
                err.Write("the ppt isn`t in the show window");
                return err;
            }
            catch (Exception exp)
            {
                ErrorResult err = new ErrorResult();
                err.Write(exp.Message);
                return err;
            }
        }
        
        [Proc("goto")]
        public ActionResult Goto()
        {
            // TryParse sets pageIndex to 0 when it fails, but that value is never used because the
            // method returns first.
            int pageIndex = 0;
            // Missing or non-numeric "index" is rejected before touching the application.
            if (!Int32.TryParse(this.Context.Request.Query.Get("index"), out pageIndex))
            {
                // Example: an index of "2a" fails to parse and gets this reply.
                ErrorResult result = new ErrorResult();
                result.Write("Goto: can't finish the request. index can`t convert to int");
                return result;
            }
            // The index is zero-based on input; GotoSlide is one-based. Example: index 0 shows
            // slide 1.
            pageIndex++;
            try
            {
                String path = Context.Rpc.PresentationPath;
                foreach (Microsoft.Office.Interop.PowerPoint.Presentation p in Context.App.Presentations)
                {
                    if (String.Compare(p.FullName, path, true) == 0)
                    {
                        // Slides is read and range-checked before the show check, so an index out
                        // of range is reported even when no show is running.
                        Microsoft.Office.Interop.PowerPoint.Slides slides = p.Slides;
                        // Example: with 5 slides, index 5 gives 6 and is rejected; negative
                        // indexes are not caught here.
                        if (slides.Count < pageIndex)
                        {
                            // This is thrown so that the matching catch below can give a message
                            // about the index instead of a general one.
                            throw new IndexOutOfRangeException();
                        }
                        // Without a running show this falls through to the "isn`t in the show
                        // window" error.
                        if (p.SlideShowWindow != null && p.SlideShowWindow.View != null)
                        {
                            // GotoSlide with msoTrue resets the target slide, so its animations
                            // start from the beginning.
                            p.SlideShowWindow.View.GotoSlide(pageIndex, MsoTriState.msoTrue);
                            StringResult rest = new StringResult();
                            rest.Write("success");
                            return rest;
                        }
                    }
                }
                // This point is reached when no deck matches the path or when the matching deck
                // has no show view.
                ErrorResult err = new ErrorResult();
                err.Write("the ppt isn`t in the show window");
                return err;
            }
            catch (IndexOutOfRangeException)
            {
                // This catch must come before the general Exception catch, because C# does not
                // allow a general catch before a more specific one.
                ErrorResult err = new ErrorResult();
                err.Write("Goto: can't finish the request, index is out of array");
                return err;
            }
            catch (Exception exp)
            {
                // Every other failure, including COM errors from the scan or from GotoSlide, is
                // answered with the exception's message.
                ErrorResult err = new ErrorResult();
                err.Write(exp.Message);
                return err;
            }
        }
    }
}
