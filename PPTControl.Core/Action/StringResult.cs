/*
 * Builds a "reply:" line like ReplyResult, but appends the string as is instead of as JSON.
 */
using System;
using System.Linq;

namespace PPTControl.Core.Action
{
    public class StringResult : ActionResult<string>
    {
        public StringResult()
        {
            script.Append("reply:");
        }

        public override void Write(string obj)
        {
            script.Append(obj);
        }
    }
}
