/*
 * Checks the event lines that moving through a show produces. Decks made with Session.Deck set
 * each slide's click count, and the expected positions follow from how SlideShowView.Next steps
 * through clicks before slides.
 */
using Xunit;

namespace PPTControl.Tests
{
    /// <summary>
    /// PowerPoint's events as RpcService reports them: event:NAME,slide,step.
    /// </summary>
    public class EventTests
    {
        [Fact]
        public void NextReportsAClickWithItsIndexAndAForwardMoveWithNoStep()
        {
            using (var session = new Session(Session.Deck(1, 0)))
            {
                session.Load();
                Session.Drain();
                // Slide 0 has one click: the first Next plays it, reporting on_next at 0,0 before
                // the move and next_click and build at 0,1.
                Assert.Equal(new[] { "event:on_next,0,0", "event:next_click,0,1", "event:build,0,1", "reply:success" }, session.Send("Play.next"));
                // With slide 0's only click played, Next moves to slide 1, and next_slide reports
                // its step as -1.
                Assert.Equal(new[] { "event:on_next,0,1", "event:next_slide,1,-1", "reply:success" }, session.Send("Play.next"));
            }
        }

        [Fact]
        public void UnloadAfterTheShowHasEndedReportsNoPosition()
        {
            using (var session = new Session(Session.Deck(0)))
            {
                session.Load();
                // On a one-slide deck with no clicks, Next ends the show, so the close lines
                // report -1,-1.
                session.Send("Play.next");
                Assert.Equal(new[] { "event:end,0,0", "event:close1,-1,-1", "event:close,-1,-1", "reply:success" }, session.Send("PPT.unload"));
            }
        }
    }
}
