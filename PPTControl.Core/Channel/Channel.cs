/*
 * A channel wraps the PowerPoint application, url and rpc in a ControlContext when constructed and
 * handles them in Execute; ChannelFactory always creates a ControllerChannel.
 */
using Microsoft.Office.Interop.PowerPoint;
using PPTControl.Core.Context;

namespace PPTControl.Core.Channel
{
    abstract class Channel
    {
        protected ControlContext context;

        internal Channel(Application app, string url, IRpc rpc)
        {
            context = new ControlContext(app,url,rpc);
        }

        public abstract void Execute();
    }


    static class ChannelFactory
    {
        internal static Channel Create(Application app, string url, IRpc rpc)
        {
            return new ControllerChannel(app, url, rpc);
        }
    }
}
