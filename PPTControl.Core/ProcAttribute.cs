/*
 * Marks a controller method with the Proc name that requests use to call it, matched ignoring
 * case; a null or empty name throws at construction.
 */
using System;

namespace PPTControl.Core
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class ProcAttribute : Attribute
    {
        String proc = String.Empty;

        public ProcAttribute(string proc)
        {
            if (String.IsNullOrEmpty(proc))
            {
                throw new Exception("ProcAttribute: Proc can't be empty");
            }
            this.proc = proc;
        }

        public string Proc
        {
            get { return proc; }
        }
    }
}
