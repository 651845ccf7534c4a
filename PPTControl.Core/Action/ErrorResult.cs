/*
 * Builds an "error:" line. Write ignores null, turns CRLF breaks into spaces, and removes ASCII
 * and full-width colons from the message.
 */
using System;
using System.Linq;

namespace PPTControl.Core.Action
{
    public class ErrorResult : ActionResult<Object>
    {
        public ErrorResult()
        {
            script.Append("error:");
        }

        public override void Write(object obj)
        {
            if (obj == null)
            {
                return;
            }
            String r = obj.ToString().Replace("\r\n", " ").Replace("：", "").Replace(":", "");
            script.Append(r);
        }
    }
}
