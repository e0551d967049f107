/*
 * Queries an EFinder web service over HTTP, using a client from the injected factory and URLs from
 * the injected generator. The config call deserializes the JSON reply and falls back to a disabled
 * config for the requested country if that deserialization throws. The search call cleans the part
 * numbers and sends them in one request. It then flattens the nested results into a single list of
 * DTOs, logging any exception and returning an empty list in that case.
 */
using System;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.EFinder;
using VelbeVik.Services.Update.Helpers;
using VelbeVik.Services.Utilities.Http;
using VelbeVik.Services.Utilities.Url;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Linq;

namespace VelbeVik.Services.EFinder
{
    public class EFinderService : IEFinderService
    {
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly IUrlGenerator _urlGenerator;

        public EFinderService(IUrlGenerator urlGenerator, IHttpClientFactory httpClientFactory)
        {
            _urlGenerator = urlGenerator;
            _httpClientFactory = httpClientFactory;
        }
        /// <summary>
        /// countryCode is used only in the fallback config; it is not part of the request. Errors
        /// from GetAsync or ReadAsStringAsync occur outside the try block and reach the caller.
        /// </summary>
        public async Task<EFinderConfig> GetEFinderConfig(string countryCode)
        {
            // A new client is obtained for each call and disposed when the call finishes.
            using (var client = _httpClientFactory.GetHttpClient())
            {
                var url = _urlGenerator.GetEFinderConfigUrl();

                var response = await client.GetAsync(url);
                var responseContent = await response.Content.ReadAsStringAsync();

                try
                {
                    return JsonConvert.DeserializeObject<EFinderConfig>(responseContent);
                }
                catch (Exception ex)
                {
                    LogHelper.UpdateSimpleLog("EFinderService Get EFinder config threw exception" + ex);
                }

                return new EFinderConfig() { CountryCode = countryCode, IsEnabled = false };
            }
        }

        public async Task<IList<EFinderDto>> Search(IList<string> partNumbers)
        {
            using (var client = _httpClientFactory.GetHttpClient())
            {
                //Strip all chars in the search string that fail JSON syntax check - missing double quotes.
                List<string> _PatrNumberList = new List<string>();
                foreach (var item in partNumbers)
                {
                    // Keeps only ASCII letters, digits, spaces and hyphens. For example,
                    // "AB-12/3x" becomes "AB-123x".
                    _PatrNumberList.Add(Regex.Replace(item, @"[^A-Za-z0-9 -]", ""));
                }

                //Build URL for the search.

                var url = _urlGenerator.GetEFinderSearchUrl(_PatrNumberList);

                try
                {
                    // Unlike in GetEFinderConfig, network and read failures here happen inside the
                    // try block, so they are logged and turn into an empty list.
                    var responseContent = await (await client.GetAsync(url)).Content.ReadAsStringAsync();

                    //Prepare the list to return.  
                    var partsList = new List<EFinderDto>();

                    // An empty body returns null rather than an empty list, so callers must handle
                    // both null and empty results.
                    if (string.IsNullOrEmpty(responseContent))
                    {
                        return null;
                    }

                    // Cast what's returned to the model object based on results returned from EFinder.
                    var data = JsonConvert.DeserializeObject<EFinderSearchResults>(responseContent);

                    // A null result, a null SearchedParts, or null entries are skipped. Parts from
                    // every searched number are merged into one list, in the order of the
                    // response.
                    if (data?.SearchedParts != null)
                    {
                        if (data.SearchedParts.Any())
                        {
                            foreach (var sp in data.SearchedParts)
                            {
                                if (sp?.Parts != null)
                                {
                                    if (sp.Parts.Any())
                                    {
                                        foreach (var p in sp.Parts)
                                        {
                                            // CartLink is dereferenced without a check, so a part
                                            // with a null CartLink throws. The catch below then
                                            // discards the whole result and returns an empty list.
                                            partsList.Add(new EFinderDto()
                                            {
                                                Qty = p.Quantity,
                                                Title = p.PartMFGName,
                                                CartURL = p.CartLink.URL,
                                                Distributor = p.Distributor,
                                                Date = p.PartDate.ToShortDateString()
                                            });
                                        }
                                    }
                                }
                            }
                        }
                    }
                    return partsList;

                }
                catch (Exception ex)
                {
                    // The exception is logged as text, and the method falls through to return an
                    // empty list.
                    LogHelper.UpdateSimpleLog("EFinderService Search threw exception" + ex);
                }

                return new List<EFinderDto>();
            }
        }
    }
}
