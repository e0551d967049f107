/*
 * Sends hits through GaSenderGateway right away instead of through the base class queue. StartTask
 * is overridden to do nothing, so the base constructor starts no background loop but still
 * restores the installation GUID. Hits stamped here are built with the same fields as the base
 * class tracking calls.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using DRAVEVIO.DRASALIN.Common.Gateways;

namespace DRAVEVIO.DRASALIN.Common.Utilities.GoogleAnalytics
{
    [ExcludeFromCodeCoverage]
    public class GoogleAnalyticsReliableClient : GoogleAnalyticsClient
    {

        public override void StartTask()
        {
            //this class doesn't require the task to be started - do nothing
        }


        public override void TrackScreen(string userId, string screenName, string cid)
        {
            // Time is stamped at the moment of tracking, before the hit goes to the gateway.
            var trackData = new GaTrackData
            {
                UserId = userId,
                ScreenName = screenName,
                Time = DateTime.UtcNow,
                Cid = cid
            };

            GaSenderGateway.Send(trackData);
        }


        public override void TrackAction(string userId, Actions action, string additionalData)
        {
            var trackData = new GaTrackData
            {
                UserId = userId,
                Time = DateTime.UtcNow,
                AddidtionalData = additionalData,
                Action = action
            };


            GaSenderGateway.Send(trackData);
        }
    }
}
