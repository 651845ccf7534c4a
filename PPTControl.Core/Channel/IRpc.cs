/*
 * Contract for a PowerPoint control channel that is released through Dispose.
 */
using System;

namespace PPTControl.Core.Channel
{
    public interface IRpc: IDisposable
    {
        void Listen();
        void Excute(string url);
        string PresentationPath { get; }
    }
}
