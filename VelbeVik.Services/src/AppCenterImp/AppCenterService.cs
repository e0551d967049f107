/*
 * Starts the App Center SDK with crash reporting and analytics, and forwards analytics events.
 * Subclasses supply AppCenterId and CanUseAppCenter through GetAppCenterId, which Start calls only
 * while no id is set.
 */
using DRAVEVIO.DRASALIN.Common.Gateways;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System.Collections.Generic;

namespace VelbeVik.Services.AppCenterImp
{
    public abstract class AppCenterService
    {
        protected bool CanUseAppCenter { get; set; }
        protected string AppCenterId { get; set; }

        public void Start()
        {
            if (string.IsNullOrEmpty(AppCenterId))
            {
                GetAppCenterId();
            }

            if (CanUseAppCenter)
            {
                AppCenter.Start(AppCenterId, typeof(Crashes), typeof(Analytics));
            }
        }

        /// <summary>
        /// Sends the event regardless of CanUseAppCenter or whether Start ran.
        /// </summary>
        public void Track(string eventName, IDictionary<string, string> additionalData)
        {
            Analytics.TrackEvent(eventName, additionalData);
        }

        protected abstract void GetAppCenterId();
    }
}
