using System;

namespace QuranApp.Utilities
{
    /// <summary>
    /// The public web share addresses SharePage opens in its browser. A title, when given, is put
    /// before the text. SharePage closes its window when the site reaches the end of a share:
    /// /dialog/return/close for Facebook, /intent/tweet/complete for Twitter.
    /// </summary>
    public class ShareSocialMedia
    {
        public string shareFacebook(string url, string title, string text)
        {
            // The sharer ends on https://www.facebook.com/dialog/return/close once the post is done.
            return "https://www.facebook.com/sharer/sharer.php?u=" + Uri.EscapeDataString(url ?? "")
                + "&quote=" + Uri.EscapeDataString(getText(title, text));
        }

        public string shareTwitter(string url, string title, string text)
        {
            // The tweet intent goes on to /intent/tweet/complete once the tweet is sent.
            return "https://twitter.com/intent/tweet?url=" + Uri.EscapeDataString(url ?? "")
                + "&text=" + Uri.EscapeDataString(getText(title, text));
        }

        private string getText(string title, string text)
        {
            return string.IsNullOrEmpty(title) ? (text ?? "") : title + Environment.NewLine + text;
        }
    }
}
