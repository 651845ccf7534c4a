using System;
using System.Linq;
using Newtonsoft.Json;

namespace PPTControl.Core.Action
{
    /// <summary>
    /// Serializes the payload to JSON after the "reply:" prefix.
    /// </summary>
    public class ReplyResult<T> : ActionResult<T>
    {
        public ReplyResult()
        {
            script.Append("reply:");
        }

        public override void Write(T obj)
        {
            script.Append(JsonConvert.SerializeObject(obj));
        }
    }
}
