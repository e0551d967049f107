/*
 * Holds the commands bound to the social media, share-app and online-service entries, plus a
 * callback that reports whether the China dashboard is active; every member is a settable
 * property.
 */
using System;
using VelbeVik.Services.Utilities;

namespace VelbeVik.SubViews.Dashboard
{
    public class SocialMediaContext
    {
        public DelegateCommand OpenFacebookCommand { get; set; }
        public DelegateCommand OpenLinkedInCommand { get; set; }
        public DelegateCommand OpenTwitterCommand { get; set; }
        public DelegateCommand OpenYoutubeCommand { get; set; }
        public DelegateCommand OpenWechatCommand { get; set; }
        public DelegateCommand OpenShareAppCommand { get; set; }
        public DelegateCommand OpenOnlineServiceCommand { get; set; }
        public Func<bool> IsChinaDashboard { get; set; }
    }
}
