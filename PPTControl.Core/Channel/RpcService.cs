/*
 * Tracks one PowerPoint presentation by its full path and reports its slide-show events together
 * with the current slide and click positions. Each event handler ignores other presentations by
 * comparing paths without regard to case, then writes an event name into an EventResult. It then
 * lets showSlideIdx append the zero-based slide index and showAnimationIdx the click index, and
 * sends the result. The fields curSlideIdx, curActionIdx and slideCnt are state shared across
 * handlers, and -1 means unknown or reset. Requests arrive through Excute, and Dispose closes the
 * presentation and may end the PowerPoint process.
 */
using Microsoft.Office.Interop.PowerPoint;
using PPTControl.Core.Action;
using PPTControl.Core.Context;
using PPTControl.Core.Utils;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace PPTControl.Core.Channel
{
    public partial class RpcService : IRpc
    {
        /// <summary>
        /// Maps PowerPoint's main window handle to its process ID for Dispose.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr GetWindowThreadProcessId(IntPtr hwnd, out int ID);

        private Microsoft.Office.Interop.PowerPoint.Application app;
        /// <summary>
        /// Zero-based slide index last reported; -1 after a show begins or after a quit or end
        /// whose view could not be read.
        /// </summary>
        private int curSlideIdx;
        /// <summary>
        /// Click index within the current slide; -1 when unknown or right after a forward slide
        /// turn.
        /// </summary>
        private int curActionIdx;
        /// <summary>
        /// Slide count taken at show start and set to -1 after close is reported; decides between
        /// quit and end.
        /// </summary>
        private int slideCnt;
        /// <summary>
        /// Compared, ignoring case, by every handler except App_SlideSelectionChanged.
        /// </summary>
        private string presentationPath;

        public string PresentationPath
        {
            get
            {
                return presentationPath;
            }
        }

        private void App_PresentationCloseFinal(Microsoft.Office.Interop.PowerPoint.Presentation Pres)
        {
            if (String.Compare(Pres.FullName, presentationPath, true) != 0)
            {
                return;
            }

            EventResult result = new EventResult();
            result.Write("close");
            this.showSlideIdx(result);
            result.Response();
        }

        private void app_PresentationClose(Microsoft.Office.Interop.PowerPoint.Presentation Pres)
        {
            if (String.Compare(Pres.FullName, presentationPath, true) != 0)
            {
                return;
            }

            EventResult result = new EventResult();
            result.Write("close1");
            this.showSlideIdx(result);
            result.Response();
        }

        /// <summary>
        /// Appends ",slide,click". The slide index comes from the live view and is made zero-based,
        /// so SlideIndex 3 becomes 2. If the view cannot be read, for example when no slide show
        /// window exists, the stored indices are written instead. A quit or end message then resets
        /// both indices to -1.
        /// </summary>
        private void showSlideIdx(EventResult ent)
        {
            try
            {
                var view = app.ActivePresentation.SlideShowWindow.View;
                curSlideIdx = view.Slide.SlideIndex - 1;
                if (view != null)
                {
                    ent.Write(",");
                    ent.Write(curSlideIdx.ToString());
                    this.showAnimationIdx(ent);
                }
            }
            catch (Exception ex)
            {
                ent.Write(String.Format(",{0},{1}", curSlideIdx, curActionIdx));
                if (ent.ToString().StartsWith("event:quit") || ent.ToString().StartsWith("event:end"))
                {
                    curSlideIdx = -1;
                    curActionIdx = -1;
                }
            }
        }

        /// <summary>
        /// Appends ",click". After a forward slide change the click index is forced to -1, because
        /// nothing has been clicked on the new slide yet; otherwise it is read from the view, and
        /// any failure also gives -1.
        /// </summary>
        private void showAnimationIdx(EventResult ent)
        {
            try
            {
                var view = app.ActivePresentation.SlideShowWindow.View;
                if (view != null)
                {
                    if (ent.ToString().Contains("next_slide") && isSlideTurnForward(view))
                    {
                        curActionIdx = -1;
                    }
                    else
                    {
                        curActionIdx = view.GetClickIndex();
                    }
                }
            }
            catch (Exception ex)
            {
                curActionIdx = -1;
            }
            ent.Write(",");
            ent.Write(curActionIdx.ToString());
        }

        /// <summary>
        /// Current 5 after 4 gives true; 4 after 5, or 5 after 5, gives false. If the last viewed
        /// slide can't be read it counts as -1, so any slide counts as forward.
        /// </summary>
        private bool isSlideTurnForward(Microsoft.Office.Interop.PowerPoint.SlideShowView view)
        {
            bool isSlideTurnForward = false;
            try
            {
                int curSlideIdx = view.Slide.SlideIndex;
                int lastSlideIdx = -1;
                try
                {
                    lastSlideIdx = view.LastSlideViewed.SlideIndex;
                }
                catch (Exception nevermind)
                { }
                isSlideTurnForward = (curSlideIdx != lastSlideIdx) ? (curSlideIdx > lastSlideIdx) : false;
            }
            catch (Exception ex)
            {
            }
            return isSlideTurnForward;
        }

        /// <summary>
        /// Parses what follows the first five characters: a remainder of "12" gives 12. A
        /// non-numeric remainder gives 0, since TryParse resets the out value, and a name shorter
        /// than five characters throws.
        /// </summary>
        private int getViewSlideId(string viewSlideName)
        {
            int viewIdx = -1;
            Int32.TryParse(viewSlideName.Substring(5), out viewIdx);
            return viewIdx;
        }

        /// <summary>
        /// Builds a handler from the URL through ChannelFactory, handing it this service, and runs
        /// it at once.
        /// </summary>
        public void Excute(string url)
        {
            var handler = ChannelFactory.Create(app, url, this);
            handler.Execute();
        }

        /// <summary>
        /// Reads the process ID before closing each copy of the tracked presentation. If no
        /// presentations remain, or only one that still has the tracked path, the process is waited
        /// on and killed if needed.
        /// </summary>
        public void Dispose()
        {
            IntPtr hWnd = new IntPtr(app.HWND);
            int ID=0;
            GetWindowThreadProcessId(hWnd, out ID); 

            foreach (Microsoft.Office.Interop.PowerPoint.Presentation pres in this.app.Presentations)
            {
                if (String.Compare(pres.FullName, presentationPath, true) == 0)
                {
                    pres.Close();
                }
            }

            var presCnt = app.Presentations.Count;
            if (presCnt == 0 || (1 == presCnt && String.Compare(presentationPath, app.Presentations[1].FullName, true) == 0))
            {
                WaitingForPPTKilled(ID);
            }
        }

        /// <summary>
        /// An ID of 0 means the lookup failed, so nothing is waited on. Otherwise the process gets
        /// 1500 ms to exit before it is killed; errors, such as the process already being gone, are
        /// only printed.
        /// </summary>
        public void WaitingForPPTKilled(int procID)
        {
            if (procID != 0)
            {
                try
                {                    
                    var process = System.Diagnostics.Process.GetProcessById(procID);
                    if (!process.WaitForExit(1500))
                    {
                        process.Kill();
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("error:{0}", ex.Message);
                }
            }
        }

        /// <summary>
        /// The reset comes after the response, so the begin message carries the indices from the
        /// view and only later events see -1.
        /// </summary>
        private void App_SlideShowBegin(Microsoft.Office.Interop.PowerPoint.SlideShowWindow Wn)
        {
            if (String.Compare(Wn.Presentation.FullName, presentationPath, true) != 0)
            {
                return;
            }

            EventResult result = new EventResult();
            result.Write("begin");
            this.showSlideIdx(result);
            result.Response();

            slideCnt = app.ActivePresentation.Slides.Count;
            curSlideIdx = -1;
            curActionIdx = -1;
        }

        private void App_PresentationBeforeClose(Microsoft.Office.Interop.PowerPoint.Presentation Pres)
        {
            // FullName may fail to read during closing, and the path then stays empty.
            string pptPath = string.Empty;
            try
            {
                pptPath = Pres.FullName;
            }
            catch (Exception nevermind)
            {
            }
            if (String.Compare(pptPath, presentationPath, true) != 0)
            {
                return;
            }

            // Reached only when the tracked path is itself null or empty, so the stored indices
            // are sent without touching the view.
            if (string.IsNullOrEmpty(pptPath))
            {
                EventResult result1 = new EventResult();
                result1.Write(string.Format("close,{0},{1}", curSlideIdx, curActionIdx));
                result1.Response();
                return;
            }

            app.WindowState = PpWindowState.ppWindowMinimized;
            EventResult result = new EventResult();
            // Uses the stored index from before showSlideIdx refreshes it: with slideCnt 10, an
            // index of 9 is the final slide and gives end, while 4 gives quit.
            result.Write(curSlideIdx + 1 != slideCnt ? "quit" : "end");
            this.showSlideIdx(result);
            result.Response();

            slideCnt = -1;
        }

        /// <summary>
        /// The next_slide name makes showAnimationIdx run the forward-turn check.
        /// </summary>
        private void App_SlideShowNextSlide(Microsoft.Office.Interop.PowerPoint.SlideShowWindow Wn)
        {
            if (String.Compare(Wn.Presentation.FullName, presentationPath, true) != 0)
            {
                return;
            }


            EventResult result = new EventResult();
            result.Write("next_slide");
            this.showSlideIdx(result);
            result.Response();
        }

        private void App_SlideShowNextClick(Microsoft.Office.Interop.PowerPoint.SlideShowWindow Wn, Microsoft.Office.Interop.PowerPoint.Effect nEffect)
        {
            if (String.Compare(Wn.Presentation.FullName, presentationPath, true) != 0)
            {
                return;
            }
            

            EventResult result = new EventResult();
            result.Write("next_click");
            this.showSlideIdx(result);
            result.Response();
        }

        private void App_SlideShowNextBuild(Microsoft.Office.Interop.PowerPoint.SlideShowWindow Wn)
        {
            if (String.Compare(Wn.Presentation.FullName, presentationPath, true) != 0)
            {
                return;
            }

            EventResult result = new EventResult();
            result.Write("build");
            this.showSlideIdx(result);
            result.Response();
        }

        private void App_SlideShowOnPrevious(Microsoft.Office.Interop.PowerPoint.SlideShowWindow Wn)
        {
            if (String.Compare(Wn.Presentation.FullName, presentationPath, true) != 0)
            {
                return;
            }

            EventResult result = new EventResult();
            result.Write("on_previous");
            this.showSlideIdx(result);
            result.Response();
        }

        private void App_SlideShowOnNext(Microsoft.Office.Interop.PowerPoint.SlideShowWindow Wn)
        {
            if (String.Compare(Wn.Presentation.FullName, presentationPath, true) != 0)
            {
                return;
            }

            EventResult result = new EventResult();
            result.Write("on_next");
            this.showSlideIdx(result);
            result.Response();
        }

        /// <summary>
        /// No path filter here, so a selection change in any open presentation is reported.
        /// </summary>
        private void App_SlideSelectionChanged(Microsoft.Office.Interop.PowerPoint.SlideRange SldRange)
        {
            EventResult result = new EventResult();
            result.Write("slide_selection_changed");
            this.showSlideIdx(result);
            result.Response();
        }
    }
}
