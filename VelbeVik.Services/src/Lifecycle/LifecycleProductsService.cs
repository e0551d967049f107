/*
 * Loads lifecycle items by parsing the product XML stored on each family content item and turning
 * its date ranges into half-year status timelines. GetAll opens a unit of work, reads flat content
 * records through LifecycleProductsRepository and maps every Product element to a LifecycleItem
 * tagged with its family, line and range. Each product's Range elements become (ValidTo, status)
 * pairs. These pairs are sampled at six half-year starts from now for current ranges, and at
 * half-year steps from the oldest range up to now for historical ones. The current ranges also
 * feed a localized status text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Language;

namespace VelbeVik.Services.Lifecycle
{
    public class LifecycleProductsService : ILifecycleProductsService
    {
        private readonly IUnitOfWorkFactory _unitOfWorkFactory;

        public LifecycleProductsService()
        {
            _unitOfWorkFactory = Resolver.Resolve<IUnitOfWorkFactory>();
        }

        public IEnumerable<LifecycleItem> GetAll()
        {
            using (var unitOfWork = _unitOfWorkFactory.Create())
            {
                var repository = new LifecycleProductsRepository(unitOfWork);
                // MapToItems returns a filled list, so all repository reads finish before the unit
                // of work is disposed.
                return MapToItems(repository.GetAll());
            }
        }

        public IEnumerable<DateTime> ComputeTimePeriods()
        {
            return PrepareNormalizedRanges();
        }

        private static IEnumerable<LifecycleItem> MapToItems(IEnumerable<LifecycleContent> contents)
        {
            var items = new List<LifecycleItem>();
            foreach (var content in contents)
            {
                var result = ParseXml(content.Content).ToList();
                foreach (var item in result)
                {
                    item.Family = content.Family;
                    item.ProductLine = content.ProductLine;
                    item.ProductRange = content.ProductRange;
                }

                if (result.Count > 0)
                {
                    items.AddRange(result);
                }
            }

            return items;
        }

        private static IEnumerable<LifecycleItem> ParseXml(string xmlContent)
        {
            var result = new List<LifecycleItem>();

            if (!string.IsNullOrEmpty(xmlContent))
            {
                // Expects a root item element holding Products/Product children; any other shape
                // yields no items, while malformed XML makes XDocument.Parse throw.
                var products = XDocument.Parse(xmlContent).Element("item")?.Element("Products")?.Elements("Product");
                if (products != null)
                {
                    foreach (var product in products)
                    {
                        var currentRanges = GetNowAndFutureRanges(product).ToList();
                        var historicalRanges = GetHistoricalRanges(product).ToList();

                        var endOfProduction = ParseDate(product.Element("EndOfVolumeProduction"));
                        var lastBuy = ParseDate(product.Element("LastBuy"));
                        var currentStatusText = CreateCurrentStatusText(currentRanges);

                        var lifecycleItem = new LifecycleItem
                        {
                            Standard = product.Element("Standard")?.Value,
                            MainType = product.Element("MainType")?.Value,
                            UnitOrDetails = product.Element("UnitOrDetails")?.Value,
                            Comments = product.Element("Comments")?.Value,
                            NewProduct = product.Element("NewProduct")?.Value,
                            ServiceSolutions = product.Element("ServiceSolutions")?.Value,
                            LasyBuy = lastBuy,
                            EndOfProduction = endOfProduction,
                            Ranges = currentRanges,
                            HistoricalRanges = historicalRanges,
                            CurrentStatusText = currentStatusText
                        };

                        result.Add(lifecycleItem);
                    }
                }
            }

            return result;
        }

        private static string CreateCurrentStatusText(IEnumerable<LifecycleState> ranges)
        {
            var currentDate = DateTime.UtcNow;
            var currentlyIsSecondHalf = IsSecondHalfOfYear(currentDate);

            // Groups current states by status, keeps the groups that have a state in this
            // half-year or later, and picks the group whose earliest state starts first.
            var theNewestGroup = ranges.GroupBy(state => state.Status).ToList()
                .Where(@group => @group.Any(state => StateEndsInFuture(state, currentDate.Year, currentlyIsSecondHalf)))
                .OrderBy(@group => @group.Min(state => state.StartDate))
                .FirstOrDefault();

            if (theNewestGroup == null)
            {
                return string.Empty;
            }

            // Example: Active states starting in the first and second half of year Y give the key
            // LifecycleManagement_History_Active with arguments Y, 1, Y, 2. The end year comes
            // from the last state's start date.
            var groupEntries = theNewestGroup.OrderBy(state => state.StartDate).ToList();
            var startDate = groupEntries.First().StartDate;
            var endDate = groupEntries.Last().StartDate;
            var yearHalfFst = GetYearHalf(startDate);
            var yearHalfSnd = GetYearHalf(endDate);

            return string.Format("LifecycleManagement_History_{0}", theNewestGroup.Key)
                .LocalizePlural(new[] { startDate.Year, yearHalfFst, endDate.Year, yearHalfSnd });
        }

        /// <summary>
        /// States in past years are excluded and those in later years included; in the current year
        /// the check is true if the state's half is the current half or a later one.
        /// </summary>
        private static bool StateEndsInFuture(LifecycleState state, int currentYear, bool currentlyIsSecondHalf)
        {
            if (state.StartDate.Year < currentYear)
            {
                return false;
            }

            if (state.StartDate.Year > currentYear)
            {
                return true;
            }

            // Example: in October a July start counts and a March start does not; in April every
            // start in the same year counts.
            return IsSecondHalfOfYear(state.StartDate)
            || !currentlyIsSecondHalf;
        }

        private static bool IsSecondHalfOfYear(DateTime date)
        {
            return date.Month > firstHalfYearLastMonth;
        }

        private static int GetYearHalf(DateTime date)
        {
            // Months 1 to 6 give half 1; months 7 to 12 give half 2.
            if (!IsSecondHalfOfYear(date))
            {
                return 1;
            }

            return 2;
        }

        /// <summary>
        /// Month bounds of the two half-years; the first-half last month is also the cut-off used
        /// by every second-half test in this class.
        /// </summary>
        private const int firstHalfYearFirstMonth = 1;
        private const int secondHalfYearFirstMonth = 7;

        private const int firstHalfYearLastMonth = 6;
        private const int secondHalfYearLastMonth = 12;

        private static DateTime? ParseDate(XElement element)
        {
            if (string.IsNullOrEmpty(element?.Value))
            {
                return null;
            }

            // Text that doesn't parse leaves date at DateTime.MinValue, which is still returned;
            // SpecifyKind only relabels the value as UTC without converting it.
            DateTime.TryParse(element?.Value, out var date);

            return DateTime.SpecifyKind(date, DateTimeKind.Utc);
        }

        private static IEnumerable<LifecycleState> GetHistoricalRanges(XElement element)
        {
            var allRanges = GetAllRanges(element).ToList();

            var allStates = allRanges
                .Select(m => new LifecycleState(m.Item1, m.Item2))
                .ToList();

            if (!allStates.Any())
            {
                return Enumerable.Empty<LifecycleState>();
            }

            // The timeline starts at the end of the half-year holding the oldest ValidTo. For
            // example, a March date starts it at the last millisecond of June, which
            // GetHistoricalRangesDates then truncates to midnight.
            var theOldestStatusDate = allStates.Min(m => m.StartDate);

            var datesToCheck = GetHistoricalRangesDates(GetYearHalfEndingDate(theOldestStatusDate));

            var result = new List<LifecycleState>();

            foreach (var range in datesToCheck)
            {
                // Each sample date takes the status of the range with the earliest ValidTo at or
                // after it; sample dates past every ValidTo are skipped.
                var status = allRanges
                    .Where(productRange => productRange.Item1 >= range)
                    .OrderBy(pr => pr.Item1)
                    .FirstOrDefault();

                if (status != null)
                {
                    result.Add(new LifecycleState(range, status.Item2));
                }
            }

            return result;
        }

        private static IEnumerable<DateTime> GetHistoricalRangesDates(DateTime theOldestStatusDate)
        {
            var ranges = new List<DateTime>();

            // GetCurrentYearHalfBeginningDate - because NowAndFutureRanges are always above current date 
            var currentYearHalfBeginningDate = GetCurrentYearHalfBeginningDate();

            // If the oldest date is in the current half-year or later, there is no history.
            if (theOldestStatusDate >= currentYearHalfBeginningDate)
            {
                return Enumerable.Empty<DateTime>();
            }

            // Steps of six months from the start, up to and including the current half-year start.
            // AddMonths keeps the day of month, so a June 30 start gives December 30 next.
            for (var index = theOldestStatusDate.Date; index <= currentYearHalfBeginningDate;
                index = index.AddMonths(6))
            {
                ranges.Add(index);
            }

            return ranges.OrderBy(date => date).ToList();
        }

        private static IEnumerable<LifecycleState> GetNowAndFutureRanges(XElement element)
        {
            var allRanges = GetAllRanges(element).ToList();

            var datesToCheck = PrepareNormalizedRanges();

            var result = new List<LifecycleState>();

            foreach (var range in datesToCheck)
            {
                // Find returns the first range in XML order whose ValidTo is at or after the
                // sample date, not the one with the earliest ValidTo as the historical path does.
                // A sample past every ValidTo adds nothing.
                var status = allRanges.Find(productRange => productRange.Item1 >= range);
                if (status != null)
                {
                    result.Add(new LifecycleState { StartDate = range, Status = status.Item2 });
                }
            }

            return result;
        }

        private static List<Tuple<DateTime, LifecycleStatus>> GetAllRanges(XElement element)
        {
            var rangesCollection = element.Element("Ranges");

            return rangesCollection != null ? GetProductRanges(rangesCollection).ToList() : new List<Tuple<DateTime, LifecycleStatus>>();
        }

        private static IEnumerable<Tuple<DateTime, LifecycleStatus>> GetProductRanges(XElement rangesCollection)
        {
            var productRanges = new List<Tuple<DateTime, LifecycleStatus>>();

            foreach (var range in rangesCollection.Elements("Range"))
            {
                var validToTag = range.Element("ValidTo");
                
                // A blank or missing ValidTo reads as the current UTC time, so an open-ended range
                // counts as ending now. Other text goes to DateTime.Parse, which throws if it
                // can't parse it.
                var time = string.IsNullOrWhiteSpace(validToTag?.Value)
                    ? DateTime.UtcNow
                    : DateTime.Parse(validToTag.Value);

                // A Range without a Type element throws here, because Value is read from null.
                var status = ParseStatus(range.Element("Type").Value); 

                productRanges.Add(new Tuple<DateTime, LifecycleStatus>(time, status));
            }

            return productRanges;
        }

        private static IEnumerable<DateTime> PrepareNormalizedRanges()
        {
            // List of DateTime - one record for each Range, from current date, for each six months
            var list = new List<DateTime>();

            var beginningOfHalf = GetCurrentYearHalfBeginningDate();

            // Six half-year starts, beginning with the current half, cover three years;
            // ComputeTimePeriods exposes this same list.
            for (var i = 0; i < 6; i++)
            {
                list.Add(beginningOfHalf);
                beginningOfHalf = beginningOfHalf.AddMonths(6);
            }

            return list.OrderBy(date => date).ToList();
        }

        private static DateTime GetCurrentYearHalfBeginningDate()
        {
            // The half is decided from local time, while the date itself comes from UTC.
            var isSecondHalf = DateTime.Now.Month > firstHalfYearLastMonth;

            var currentDate = DateTime.UtcNow;
            var currentMonth = currentDate.Month;

            var firstMonthOfHalf = (isSecondHalf ? secondHalfYearFirstMonth : firstHalfYearFirstMonth);
            // Example: an October date moves back three months to July, then to July 1, then to
            // 00:00:00.001. Because of the extra millisecond, a ValidTo exactly at midnight on
            // that day falls before the sample.
            currentDate = currentDate.AddMonths(firstMonthOfHalf - currentMonth); // set month
            currentDate = currentDate.AddDays(-currentDate.Day + 1); // set first day of month
            currentDate = currentDate.Date.AddMilliseconds(1); // set midnight

            return currentDate;
        }

        private static DateTime GetCurrentYearHalfEndingDate()
        {
            return GetYearHalfEndingDate(DateTime.UtcNow);
        }

        private static DateTime GetYearHalfEndingDate(DateTime date)
        {
            var currentlyIsSecondHalf = date.Month > firstHalfYearLastMonth;

            var currentMonth = date.Month;

            var lastMonthOfHalf = (currentlyIsSecondHalf ? secondHalfYearLastMonth : firstHalfYearLastMonth);
            // Example: a date in March moves three months to June, then to June 30, one day on to
            // July 1, is truncated to midnight and then stepped back to 23:59:59.999 on June 30.
            date = date.AddMonths(lastMonthOfHalf - currentMonth); // set month to last half-year month
            date = date.AddDays(DateTime.DaysInMonth(date.Year, date.Month) - date.Day); // set last day of month
            date = date.AddDays(1); // near midnight
            date = date.Date; // set midnight
            date = date.AddMilliseconds(-1); // last millisecond of day

            return date;
        }

        private static LifecycleStatus ParseStatus(string tagValue)
        {
            // O, L and C map to their statuses; A, any other code and an empty value all become
            // Active.
            switch (tagValue)
            {
                case "O":
                    return LifecycleStatus.Obsolete;
                case "L":
                    return LifecycleStatus.Limited;
                case "C":
                    return LifecycleStatus.Classic;
                case "A":
                default:
                    return LifecycleStatus.Active;
            }
        }
    }
}
