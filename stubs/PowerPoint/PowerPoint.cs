// Stand-in for PowerPoint's interop assembly (Microsoft.Office.Interop.PowerPoint), not the real
// one: PowerPoint is a host program that these machines lack. It holds the open decks of this
// process, reads their slides from the .pptx package and raises the events the project listens to.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Xml;
using Microsoft.Office.Core;

namespace Microsoft.Office.Core
{
    public enum MsoTriState { msoFalse = 0, msoTrue = -1, msoCTrue = 1 }
}

namespace Microsoft.Office.Interop.PowerPoint
{
    public enum PpWindowState { ppWindowMinimized = 2 }

    public delegate void EApplication_PresentationBeforeCloseEventHandler(Presentation Pres, ref bool Cancel);
    public delegate void EApplication_PresentationCloseEventHandler(Presentation Pres);
    public delegate void EApplication_PresentationCloseFinalEventHandler(Presentation Pres);
    public delegate void EApplication_SlideShowBeginEventHandler(SlideShowWindow Wn);
    public delegate void EApplication_SlideShowNextSlideEventHandler(SlideShowWindow Wn);
    public delegate void EApplication_SlideShowNextBuildEventHandler(SlideShowWindow Wn);
    public delegate void EApplication_SlideShowNextClickEventHandler(SlideShowWindow Wn, Effect nEffect);
    public delegate void EApplication_SlideShowOnNextEventHandler(SlideShowWindow Wn);
    public delegate void EApplication_SlideShowOnPreviousEventHandler(SlideShowWindow Wn);
    public delegate void EApplication_SlideSelectionChangedEventHandler(SlideRange SldRange);

    public class Application
    {
        readonly Presentations presentations;
        readonly string requests;

        /// <summary>
        /// Starts PowerPoint's process (POWERPNT, beside this assembly); a window's handle is the id
        /// of its process. The files that `POWERPNT /S` is asked to open come through a request file.
        /// </summary>
        public Application()
        {
            presentations = new Presentations(this);
            string exe = Path.Combine(Path.GetDirectoryName(typeof(Application).Assembly.Location), "POWERPNT");
            HWND = Process.Start(new ProcessStartInfo(exe) { UseShellExecute = false }).Id;
            requests = Path.Combine(Path.GetTempPath(), "POWERPNT." + HWND + ".requests");
            Environment.SetEnvironmentVariable("POWERPNT_REQUESTS", requests);
        }

        public int HWND { get; private set; }
        /// <summary>
        /// Setting WindowState or Visible only stores the value in this stub; PowerPoint itself
        /// minimizes, restores, shows or hides its window.
        /// </summary>
        public PpWindowState WindowState { get; set; }
        public MsoTriState Visible { get; set; }
        /// <summary>
        /// An empty body in this stub; PowerPoint's Application.Activate brings its window to the
        /// front.
        /// </summary>
        public void Activate() { }

        public Presentations Presentations
        {
            get
            {
                TakeRequests();
                return presentations;
            }
        }

        /// <summary>
        /// Opens the files handed over by `POWERPNT /S` and starts their shows, as PowerPoint's /S
        /// does; a file that can't be read is skipped.
        /// </summary>
        void TakeRequests()
        {
            if (!File.Exists(requests))
            {
                return;
            }
            string[] files = File.ReadAllLines(requests);
            File.Delete(requests);
            foreach (string file in files)
            {
                try
                {
                    presentations.Open(file).SlideShowSettings.Run();
                }
                catch (Exception)
                {
                }
            }
        }

        public Presentation ActivePresentation
        {
            get
            {
                // With no deck open this stub throws InvalidOperationException, and otherwise it
                // returns the deck opened last, while PowerPoint throws a COMException and gives
                // the deck in the active window.
                if (Presentations.Count == 0)
                {
                    throw new InvalidOperationException("No presentation is open");
                }
                return presentations.Last();
            }
        }

        public event EApplication_PresentationBeforeCloseEventHandler PresentationBeforeClose;
        public event EApplication_PresentationCloseEventHandler PresentationClose;
        public event EApplication_PresentationCloseFinalEventHandler PresentationCloseFinal;
        public event EApplication_SlideShowBeginEventHandler SlideShowBegin;
        public event EApplication_SlideShowNextSlideEventHandler SlideShowNextSlide;
        public event EApplication_SlideShowNextBuildEventHandler SlideShowNextBuild;
        public event EApplication_SlideShowNextClickEventHandler SlideShowNextClick;
        public event EApplication_SlideShowOnNextEventHandler SlideShowOnNext;
        public event EApplication_SlideShowOnPreviousEventHandler SlideShowOnPrevious;
        public event EApplication_SlideSelectionChangedEventHandler SlideSelectionChanged;

        internal bool OnBeforeClose(Presentation p)
        {
            bool cancel = false;
            if (PresentationBeforeClose != null) PresentationBeforeClose(p, ref cancel);
            return cancel;
        }
        internal void OnClose(Presentation p) { if (PresentationClose != null) PresentationClose(p); }
        internal void OnCloseFinal(Presentation p) { if (PresentationCloseFinal != null) PresentationCloseFinal(p); }
        internal void OnBegin(SlideShowWindow w) { if (SlideShowBegin != null) SlideShowBegin(w); }
        internal void OnNextSlide(SlideShowWindow w) { if (SlideShowNextSlide != null) SlideShowNextSlide(w); }
        internal void OnNextBuild(SlideShowWindow w) { if (SlideShowNextBuild != null) SlideShowNextBuild(w); }
        /// <summary>
        /// Every click passes a new, empty Effect in this stub, where PowerPoint passes the
        /// animation effect that the click played.
        /// </summary>
        internal void OnNextClick(SlideShowWindow w) { if (SlideShowNextClick != null) SlideShowNextClick(w, new Effect()); }
        internal void OnNext(SlideShowWindow w) { if (SlideShowOnNext != null) SlideShowOnNext(w); }
        internal void OnPrevious(SlideShowWindow w) { if (SlideShowOnPrevious != null) SlideShowOnPrevious(w); }
        /// <summary>
        /// The range given to handlers is empty in this stub, while PowerPoint's holds the selected
        /// slides.
        /// </summary>
        internal void OnSelectionChanged() { if (SlideSelectionChanged != null) SlideSelectionChanged(new SlideRange()); }
    }

    public class Presentations : IEnumerable
    {
        readonly Application app;
        readonly List<Presentation> open = new List<Presentation>();

        internal Presentations(Application app)
        {
            this.app = app;
        }

        public int Count { get { return open.Count; } }

        public Presentation this[int index] { get { return open[index - 1]; } }

        public IEnumerator GetEnumerator()
        {
            // A copy, so that a deck closed inside the loop does not break it.
            return open.ToList().GetEnumerator();
        }

        internal Presentation Last() { return open[open.Count - 1]; }

        internal void Remove(Presentation p) { open.Remove(p); }

        /// <summary>
        /// ReadOnly and Untitled are ignored in this stub; PowerPoint opens the file read-only or
        /// as an untitled copy when they are msoTrue.
        /// </summary>
        public Presentation Open(string FileName, MsoTriState ReadOnly = MsoTriState.msoFalse, MsoTriState Untitled = MsoTriState.msoFalse, MsoTriState WithWindow = MsoTriState.msoTrue)
        {
            string path = Path.GetFullPath(FileName);
            var slides = new SortedDictionary<int, int>();
            using (Package package = Package.Open(path, FileMode.Open, FileAccess.Read))
            {
                foreach (PackagePart part in package.GetParts())
                {
                    string name = part.Uri.OriginalString;
                    int n;
                    if (name.StartsWith("/ppt/slides/slide") && name.EndsWith(".xml") && Int32.TryParse(name.Substring(17, name.Length - 21), out n))
                    {
                        var xml = new XmlDocument();
                        using (Stream s = part.GetStream())
                        {
                            xml.Load(s);
                        }
                        slides[n] = xml.SelectNodes("//*[@nodeType='clickEffect']").Count;
                    }
                }
            }
            var p = new Presentation(app, path, slides.Values.ToList());
            open.Add(p);
            if (WithWindow == MsoTriState.msoTrue)
            {
                app.OnSelectionChanged();
            }
            return p;
        }
    }

    public class Presentation
    {
        readonly Application app;
        internal readonly List<int> Clicks;

        internal Presentation(Application app, string fullName, List<int> clicks)
        {
            this.app = app;
            FullName = fullName;
            Clicks = clicks;
            Slides = new Slides(clicks.Count);
            SlideShowSettings = new SlideShowSettings(this);
        }

        internal Application App { get { return app; } }
        public string FullName { get; private set; }
        public Slides Slides { get; private set; }
        public SlideShowSettings SlideShowSettings { get; private set; }
        public SlideShowWindow SlideShowWindow { get; internal set; }

        public void Close()
        {
            if (app.OnBeforeClose(this))
            {
                return;
            }
            SlideShowWindow = null;
            app.OnClose(this);
            app.Presentations.Remove(this);
            app.OnCloseFinal(this);
        }
    }

    public class SlideShowSettings
    {
        readonly Presentation pres;

        internal SlideShowSettings(Presentation pres)
        {
            this.pres = pres;
        }

        public void Run()
        {
            pres.SlideShowWindow = new SlideShowWindow(pres);
            pres.App.OnBegin(pres.SlideShowWindow);
            pres.App.OnNextSlide(pres.SlideShowWindow);
        }
    }

    public class SlideShowWindow
    {
        internal SlideShowWindow(Presentation pres)
        {
            Presentation = pres;
            View = new SlideShowView(this);
        }

        public Presentation Presentation { get; private set; }
        public SlideShowView View { get; private set; }
        /// <summary>
        /// Empty in this stub; PowerPoint's SlideShowWindow.Activate gives the show window focus.
        /// </summary>
        public void Activate() { }
    }

    public class SlideShowView
    {
        readonly SlideShowWindow window;
        int slide = 1;
        int click;

        internal SlideShowView(SlideShowWindow window)
        {
            this.window = window;
        }

        Presentation Pres { get { return window.Presentation; } }
        Application App { get { return Pres.App; } }

        public Slide Slide { get { return new Slide(slide); } }
        public Slide LastSlideViewed { get; private set; }
        public int GetClickIndex() { return click; }

        void MoveTo(int index, int clickIndex)
        {
            LastSlideViewed = Slide;
            slide = index;
            click = clickIndex;
            App.OnNextSlide(window);
        }

        public void Next()
        {
            App.OnNext(window);
            if (click < Pres.Clicks[slide - 1])
            {
                click++;
                App.OnNextClick(window);
                App.OnNextBuild(window);
            }
            else if (slide < Pres.Clicks.Count)
            {
                MoveTo(slide + 1, 0);
            }
            else
            {
                Pres.SlideShowWindow = null;
            }
        }

        public void Previous()
        {
            App.OnPrevious(window);
            if (click > 0)
            {
                click--;
            }
            else if (slide > 1)
            {
                MoveTo(slide - 1, Pres.Clicks[slide - 2]);
            }
        }

        /// <summary>
        /// ResetSlide is ignored in this stub, so every jump starts the slide at its first step,
        /// while PowerPoint with msoFalse resumes where the slide's animation left off.
        /// </summary>
        public void GotoSlide(int index, MsoTriState ResetSlide = MsoTriState.msoTrue)
        {
            if (index < 1 || index > Pres.Clicks.Count)
            {
                throw new ArgumentException("The slide index is out of range");
            }
            MoveTo(index, 0);
        }
    }

    public class Slide
    {
        internal Slide(int index)
        {
            SlideIndex = index;
        }

        public int SlideIndex { get; private set; }
    }

    public class Slides
    {
        internal Slides(int count)
        {
            Count = count;
        }

        public int Count { get; private set; }
    }

    public class Effect { }

    public class SlideRange { }
}
