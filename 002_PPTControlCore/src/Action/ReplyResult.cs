using System;
using System.Linq;
using Newtonsoft.Json;

namespace PPTControl.Core.Action
{
    /// <summary>
    /// Serializes the payload to JSON after the prefix; the prefix here is "replay:", not "reply:".
    /// </summary>
    public class ReplyResult<T> : ActionResult<T>
    {
        public ReplyResult()
        {
            script.Append("replay:");
        }

        public override void Write(T obj)
        {
            script.Append(JsonConvert.SerializeObject(obj));
        }
    }
}
