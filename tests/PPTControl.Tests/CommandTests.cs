/*
 * Drives the controllers' commands through a Session and checks the exact lines each command
 * writes. Each test builds a deck with Session.Deck, loads it with Session.Load, then calls Drain
 * so that the begin and slide lines from loading do not end up in the next Send's result. Event
 * lines read as event:NAME,slide,step, where the slide is counted from zero.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Xunit;

namespace PPTControl.Tests
{
    /// <summary>
    /// The commands of PPTController and PlayController, sent as Main sends them.
    /// </summary>
    public class CommandTests
    {
        [Fact]
        public void PlayStartsTheShowAgainOnTheFirstSlide()
        {
            // Two slides with no click effects, so the show starts on slide 0 with nothing left to
            // build.
            using (var session = new Session(Session.Deck(0, 0)))
            {
                session.Load();
                Session.Drain();
                // Both controllers restart the show, which raises begin and then next_slide, in
                // the order SlideShowSettings.Run raises them.
                Assert.Equal(new[] { "event:begin,0,0", "event:next_slide,0,-1", "reply:success" }, session.Send("PPT.play"));
                Assert.Equal(new[] { "event:begin,0,0", "event:next_slide,0,-1", "reply:success" }, session.Send("Play.play"));
            }
        }

        [Fact]
        public void PreviousGoesBackToThePreviousSlideWithItsClicksPlayed()
        {
            // Slide 0 has one click and slide 1 has none, so going back from slide 1 lands on
            // slide 0 with its single click already played.
            using (var session = new Session(Session.Deck(1, 0)))
            {
                session.Load();
                session.Send("Play.goto?index=1");
                // on_previous reports the position before the move (1,0); Previous finds no click
                // to undo on slide 1 and moves to slide 0 with click 1.
                Assert.Equal(new[] { "event:on_previous,1,0", "event:next_slide,0,1", "reply:success" }, session.Send("Play.previous"));
            }
        }

        [Fact]
        public void GotoMovesToTheSlideCountedFromZero()
        {
            using (var session = new Session(Session.Deck(0, 0, 0)))
            {
                session.Load();
                Session.Drain();
                // index=2 is the third slide, so it is the last valid index of this three-slide
                // deck.
                Assert.Equal(new[] { "event:next_slide,2,-1", "reply:success" }, session.Send("Play.goto?index=2"));
                Assert.Equal(new[] { "error:Goto can't finish the request. index can`t convert to int" }, session.Send("Play.goto?index=two"));
                // With three slides, index 3 is one past the end.
                Assert.Equal(new[] { "error:Goto can't finish the request, index is out of array" }, session.Send("Play.goto?index=3"));
            }
        }

        [Fact]
        public void ActiveNeedsARunningShow()
        {
            using (var session = new Session(Session.Deck(0)))
            {
                // Before PPT.load nothing is open, so the deck can't be found.
                Assert.Equal(new[] { "error:can't find the ppt file" }, session.Send("PPT.active"));
                session.Load();
                Session.Drain();
                Assert.Equal(new[] { "reply:success" }, session.Send("PPT.active"));
            }
        }

        [Fact]
        public void UnloadClosesTheDeck()
        {
            using (var session = new Session(Session.Deck(0, 0)))
            {
                session.Load();
                Session.Drain();
                // The three event lines follow the three events Presentation.Close raises, in the
                // same order: before close, close, then close final.
                Assert.Equal(new[] { "event:quit,0,0", "event:close1,0,0", "event:close,0,0", "reply:success" }, session.Send("PPT.unload"));
                Assert.Equal(0, session.App.Presentations.Count);
                // A second unload finds no deck, since the first one removed it from
                // Presentations.
                Assert.Equal(new[] { "error:can't find the ppt file" }, session.Send("PPT.unload"));
            }
        }

        [Fact]
        public void NamesAreMatchedInAnyCaseAndOthersAreServedByNobody()
        {
            // The deck file is never opened here, so it need not exist.
            using (var session = new Session("deck.pptx"))
            {
                // "play.TEST" reaches Play's test proc although the case differs.
                Assert.Equal(new[] { "reply:success" }, session.Send("play.TEST"));
                Assert.Equal(new[] { "error:Proc[Foo.bar] could not be execute" }, session.Send("Foo.bar"));
                Assert.Equal(new[] { "error:Proc[Play.bar] could not be execute" }, session.Send("Play.bar"));
            }
        }

        [Fact]
        public void CommandsAnswerAnErrorWithoutTheDeckOrItsShow()
        {
            string deck = Session.Deck(0);
            using (var session = new Session(deck + ".missing"))
            {
                // Loading a path that does not exist answers an error straight away.
                Assert.Equal(new[] { "error:Load can't find the file" }, session.Send("PPT.load"));
            }
            using (var session = new Session(deck))
            {
                Assert.Equal(new[] { "error:can't finish the request" }, session.Send("Play.play"));
                // Opened directly and not through PPT.load, the deck has no running show.
                session.App.Presentations.Open(deck);
                Session.Drain();
                Assert.Equal(new[] { "error:the ppt isn`t in the show window" }, session.Send("Play.next"));
                // A deck that is already open blocks a second load.
                Assert.Equal(new[] { "error:ppt had been loaded" }, session.Send("PPT.load"));
            }
            using (var session = new Session(deck))
            {
                // With PowerPoint's process gone the deck can't be handed over: the failure is
                // printed, then answered.
                Process powerPoint = Process.GetProcessById(session.App.HWND);
                powerPoint.Kill();
                powerPoint.WaitForExit();
                List<string> lines = session.Send("PPT.load");
                lines.AddRange(Session.Drain());
                // Drain appends its own "drained" line last, so the answer is the line just before
                // it.
                Assert.StartsWith("error:", lines[lines.Count - 2]);
            }
        }
    }
}
