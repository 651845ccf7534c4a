/*
 * Checks how a command string is split into controller, proc and query. In "key=a%20b=c", %20
 * becomes a space and only the first '=' splits key from value; "key2" has no '=' and maps to an
 * empty string.
 */
using PPTControl.Core.Context;
using Xunit;

namespace PPTControl.Tests
{
    public class RequestTests
    {
        [Fact]
        public void ACommandIsSplitIntoControllerProcAndQuery()
        {
            var request = new Request("Prog.Proc?key=a%20b=c&key2");
            Assert.Equal("Prog", request.Prog);
            Assert.Equal("Proc", request.Proc);
            Assert.Equal("a b=c", request.Query["key"]);
            Assert.Equal(string.Empty, request.Query["key2"]);
        }
    }
}
