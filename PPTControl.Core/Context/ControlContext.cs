/*
 * Bundles the PowerPoint application, the parsed request and the calling channel for one request;
 * the URL is parsed during construction, so a null or empty URL throws here.
 */
using PPTControl.Core.Channel;
using PPTControl.Core.Utils;
using Microsoft.Office.Interop.PowerPoint;

namespace PPTControl.Core.Context
{
    public class ControlContext
    {
        public ControlContext(Microsoft.Office.Interop.PowerPoint.Application app, string url,IRpc rpc)
        {
            this.App = app;
            this.Request = new Request(url);
            this.Rpc = rpc;
        }

        public Microsoft.Office.Interop.PowerPoint.Application App
        {
            get; private set;
        }

        public Request Request
        {
            get; private set;
        }

        public IRpc Rpc
        {
            get; private set;
        }
    }
}
