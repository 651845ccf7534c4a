/*
 * Checks the single line each result type writes to standard output once Response is called. Each
 * test calls Drain first, so lines left by earlier tests are cleared before Until reads.
 */
using PPTControl.Core.Action;
using Xunit;

namespace PPTControl.Tests
{
    /// <summary>
    /// The lines that the results write.
    /// </summary>
    public class ResultTests
    {
        [Fact]
        public void ReplyResultWritesAReplyLineWithJson()
        {
            Session.Drain();
            var result = new ReplyResult<int[]>();
            result.Write(new[] { 1, 2 });
            result.Response();
            // The int array is written as JSON, so { 1, 2 } gives [1,2].
            Assert.Equal(new[] { "reply:[1,2]" }, Session.Until(line => line.StartsWith("reply:")));
        }

        [Fact]
        public void ErrorResultDropsColonsAndLineBreaks()
        {
            Session.Drain();
            var result = new ErrorResult();
            result.Write("a:b\r\nc\uff1ad");
            result.Response();
            Assert.Equal(new[] { "error:ab cd" }, Session.Until(line => line.StartsWith("error:")));
        }
    }
}
