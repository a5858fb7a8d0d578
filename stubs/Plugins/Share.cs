// Stand-in for Plugin.Share (not served here): keeps what was shared for the phone stand-in.
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Share.Abstractions;

namespace Plugin.Share
{
    public static class CrossShare
    {
        public static ShareImplementation Current { get; } = new ShareImplementation();
    }

    public class ShareImplementation
    {
        public List<ShareMessage> Shared { get; } = new List<ShareMessage>();

        /// <summary>
        /// Records the message instead of opening the platform's share sheet; options are ignored.
        /// </summary>
        public Task<bool> Share(ShareMessage message, ShareOptions options = null)
        {
            Shared.Add(message);
            return Task.FromResult(true);
        }
    }
}

namespace Plugin.Share.Abstractions
{
    public class ShareMessage
    {
        public string Title { get; set; }
        public string Url { get; set; }
    }

    public class ShareOptions
    {
        public string ChooserTitle { get; set; }
    }
}
