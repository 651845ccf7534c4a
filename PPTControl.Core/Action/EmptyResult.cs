/*
 * Results that produce no output: Write discards its input and Response sends nothing to the
 * console.
 */
using System;

namespace PPTControl.Core.Action
{
    public class EmptyResult<T> : ActionResult<T>
    {
        public override void Write(T obj)
        {
            
        }

        public override void Response()
        {
        }
    }

    public class EmptyResult : ActionResult
    {
        public override void Response()
        {
        }
    }
}
