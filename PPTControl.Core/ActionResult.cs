/*
 * Subclasses build their text in script; Response queues all of it as one ConsoleWriter line, and
 * the generic form adds a typed Write.
 */
using System.Text;
using PPTControl.Core.Action;

namespace PPTControl.Core
{
    public abstract class ActionResult
    {
        protected StringBuilder script = new StringBuilder();
        public virtual void Response()
        {
            ConsoleWriter.Write(script.ToString());
        }
    }

    public abstract class ActionResult<T> : ActionResult
    {
        public abstract void Write(T obj);
    }
}
