/*
 * Builds an "event:" line from the raw string; ToString returns the text so far, prefix included,
 * without sending it.
 */
using System;
using System.Linq;

namespace PPTControl.Core.Action
{
    public class EventResult : ActionResult<String>
    {
        public EventResult()
        {
            script.Append("event:");
        }

        public override void Write(String obj)
        {
            script.Append(obj);
        }

        public override string ToString()
        {
            return script.ToString();
        }
    }
}
