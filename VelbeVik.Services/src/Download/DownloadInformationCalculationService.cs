/*
 * Estimates download speed and remaining time from a sliding window of timestamped progress
 * samples. The first sample ever passed in is kept separately as the start reference. Later
 * samples go to the front of a list, so the newest is at index 0, but only if they arrive more
 * than a minimum gap after the current newest. Once the list grows past 20 entries, the oldest
 * entry is dropped. Speed is a weighted mean of the rates between neighbouring samples and the
 * overall rate since the start sample. All of this state lasts across calls and is never reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Services.Document;

namespace VelbeVik.Services.Download
{
    public class DownloadInformationCalculationService : IDownloadInformationCalculationService
    {
        private List<DownloadUnit> _lastDownloadUnits;
        private DownloadUnit _downloadStartUnit;

        private const int newestDownloadUnitPositionOnList = 0;

        public static int MaxDownloadUnitsForSpeedCalulation => 20;
        /// <summary>
        /// This works out to 20 / 10 = 2, so by default the long-run rate counts as much as two
        /// neighbouring intervals.
        /// </summary>
        private static readonly int initialValueOfWeightOfDifferencesBetweenFirstAndLastDownloadUnit = MaxDownloadUnitsForSpeedCalulation / 10;

        public int WeightOfDifferencesBetweenFirstAndLastDownloadUnit { get; private set; } = initialValueOfWeightOfDifferencesBetweenFirstAndLastDownloadUnit;

        /// <summary>
        /// The gap starts at 0.01 s. It is raised to 1 s once the list holds 20 samples, and it is
        /// never lowered again.
        /// </summary>
        private double breakBetweenMeasurementsInSeconds = 0.01;

        public DownloadInformationCalculationService()
        {
            _lastDownloadUnits = new List<DownloadUnit>();
        }

        /// <summary>
        /// Passing true sets the weight to 20, which makes the overall rate since the start
        /// dominate the average. Passing false restores the default of 2.
        /// </summary>
        public void Init(bool areAdditionalProcessingActionsDuringDownload)
        {
            WeightOfDifferencesBetweenFirstAndLastDownloadUnit = areAdditionalProcessingActionsDuringDownload
                ? MaxDownloadUnitsForSpeedCalulation
                : initialValueOfWeightOfDifferencesBetweenFirstAndLastDownloadUnit;
        }

        private DownloadUnit GetNewestDownloadUnitFromTheList()
        {
            return _lastDownloadUnits[newestDownloadUnitPositionOnList];
        }

        public DownloadInformation GetDownloadInformation(DownloadUnit downloadUnit)
        {
            if (_lastDownloadUnits.Count >= MaxDownloadUnitsForSpeedCalulation)
            {
                breakBetweenMeasurementsInSeconds = 1;
            }

            // On the first call the list is empty, so the sample becomes the start unit and the
            // list stays empty. The second call also finds the list empty and adds its sample.
            // From then on, the gap is measured against list[0], not against the start unit.
            if (_lastDownloadUnits.Count == 0 || ((downloadUnit.CreationDate - _lastDownloadUnits[newestDownloadUnitPositionOnList].CreationDate).TotalSeconds > breakBetweenMeasurementsInSeconds))
            {
                AddNewDownloadUnits(downloadUnit);
                RemoveOldDownloadUnits();
            }

            var downloadSpeed = CalculateDownloadSpeedFromLastDownloadUnits();
            // Remaining bytes divided by speed, truncated to whole seconds. For example, 5,000,000
            // bytes left at 1,000,000 B/s gives 5 s.
            var timeRemaining = TimeSpan.FromSeconds((int)((downloadUnit.TotalDownloadSizeInBytes - downloadUnit.DownloadedBytes) / downloadSpeed));

            return new DownloadInformation(downloadSpeed, downloadUnit.DownloadedBytes, downloadUnit.TotalDownloadSizeInBytes, timeRemaining);
        }

        private void RemoveOldDownloadUnits()
        {
            // New samples are inserted at the front, so the oldest by CreationDate is normally the
            // last entry. After the 21st insert, one entry is removed and the list is back to 20.
            if (_lastDownloadUnits.Count > MaxDownloadUnitsForSpeedCalulation)
                _lastDownloadUnits.Remove(_lastDownloadUnits.Where(m => m != _downloadStartUnit).OrderBy(ldu => ldu.CreationDate).First());
        }

        private void AddNewDownloadUnits(DownloadUnit downloadUnit)
        {
            if (_downloadStartUnit == null)
            {
                _downloadStartUnit = downloadUnit;
                return;
            }

            _lastDownloadUnits.Insert(newestDownloadUnitPositionOnList, downloadUnit);
        }

        /// <summary>
        /// With no list entries, this returns the start sample's DownloadedBytes. With one entry,
        /// it returns that entry's DownloadedBytes. In both cases the result is a byte count, not a
        /// computed rate.
        /// </summary>
        private double CalculateDownloadSpeedFromLastDownloadUnits()
        {
            if (_lastDownloadUnits.Count == 0)
            {
                return _downloadStartUnit.DownloadedBytes;
            }
            if (_lastDownloadUnits.Count == 1)
            {
                return _lastDownloadUnits[0].DownloadedBytes;
            }

            var speedMeasuresSum = 0d;

            // Walks from the oldest entry toward the newest and adds the rate between each pair of
            // neighbours, so n entries yield n-1 rates.
            for (var i = _lastDownloadUnits.Count - 1; i > newestDownloadUnitPositionOnList; i--)
            {
                var timeDifferenceMeasure = _lastDownloadUnits[i - 1].CreationDate - _lastDownloadUnits[i].CreationDate;
                var bytesDifferenceMeasure = _lastDownloadUnits[i - 1].DownloadedBytes - _lastDownloadUnits[i].DownloadedBytes;

                speedMeasuresSum += (bytesDifferenceMeasure / timeDifferenceMeasure.TotalSeconds);
            }

            var newestDownloadUnit = GetNewestDownloadUnitFromTheList();
            var timeDifferenceBetweenNewestAndOldest = (newestDownloadUnit.CreationDate - _downloadStartUnit.CreationDate);
            var bytesDifferenceBetweenNewestAndOldest = (newestDownloadUnit.DownloadedBytes - _downloadStartUnit.DownloadedBytes);
            // The rate between the newest sample and the start sample is added weight times.
            speedMeasuresSum += (bytesDifferenceBetweenNewestAndOldest / timeDifferenceBetweenNewestAndOldest.TotalSeconds) * WeightOfDifferencesBetweenFirstAndLastDownloadUnit;

            // Example: 3 entries with interval rates 100 and 200, an overall rate of 150 and a
            // weight of 2 give (100 + 200 + 150 × 2) / (2 + 2) = 150 B/s.
            return speedMeasuresSum / ((_lastDownloadUnits.Count - 1) + WeightOfDifferencesBetweenFirstAndLastDownloadUnit);
        }
    }
}
