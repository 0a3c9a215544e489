/*
 * Shows a page titled with the video's name and points its media element at the video: Vimeo links
 * are rewritten to an autoplaying player address, other links are used as given.
 */
using System;
using System.Text.RegularExpressions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace GMA.Views
{
    public partial class PlayVideo : ContentPage
    {
        public PlayVideo(string videoUrl, string videoTitle)
        {
            InitializeComponent();
            Title = videoTitle;

            var player_url = "";
            if (videoUrl.Contains("vimeo"))
            {

                // The link's host (http or https, with www. or player. and /video/) is dropped.
                string URLid = Regex.Replace(videoUrl, @"^https?://(www\.|player\.)?vimeo\.com/(video/)?", "");
                if (URLid.Contains("/"))
                {
                    string[] parts = URLid.Split('/');
                    player_url = "https://player.vimeo.com/video/" + parts[0] + "?h=" + parts[1] + "&autoplay=1";
                }
                else
                {
                    player_url = "https://player.vimeo.com/video/" + URLid + "?autoplay=1";
                }

                mediaElement.Source = player_url;
            }
            else
            {
                mediaElement.Source = videoUrl;
            }
        }

        static bool IsPortrait(Page p)
        {
            // A square page counts as not portrait.
            return p.Width < p.Height;
        }
    }
}
