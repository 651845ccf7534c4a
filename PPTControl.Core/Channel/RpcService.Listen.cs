using Microsoft.Office.Interop.PowerPoint;
using System.IO;

namespace PPTControl.Core.Channel
{
    public partial class RpcService
    {
        /// <summary>
        /// Keeps the application and the deck's full path; no position or slide count is known yet.
        /// </summary>
        public RpcService(Application app, string path)
        {
            this.app = app;
            this.presentationPath = Path.GetFullPath(path);
            curSlideIdx = -1;
            curActionIdx = -1;
            slideCnt = -1;
        }

        /// <summary>
        /// Subscribes each handler to the application's event of the same name.
        /// </summary>
        public void Listen()
        {
            app.PresentationBeforeClose += (Presentation Pres, ref bool Cancel) => App_PresentationBeforeClose(Pres);
            app.PresentationClose += app_PresentationClose;
            app.PresentationCloseFinal += App_PresentationCloseFinal;
            app.SlideShowBegin += App_SlideShowBegin;
            app.SlideShowNextSlide += App_SlideShowNextSlide;
            app.SlideShowNextClick += App_SlideShowNextClick;
            app.SlideShowNextBuild += App_SlideShowNextBuild;
            app.SlideShowOnPrevious += App_SlideShowOnPrevious;
            app.SlideShowOnNext += App_SlideShowOnNext;
            app.SlideSelectionChanged += App_SlideSelectionChanged;
        }
    }
}
