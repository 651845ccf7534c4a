/*
 * Controllers derive from this class; the channel sets Context before each Proc method is called.
 */
using PPTControl.Core.Context;

namespace PPTControl.Core
{
    public abstract class ControllerBase
    {
        internal ControlContext Context { get; set; }

        protected ControllerBase()
        {
        }
    }

}
