/*
 * Declares an empty public class that holds no data and has no behaviour.
 */
namespace PPTControl.Core.Channel
{
    public class ChannelData
    {
    }
}
