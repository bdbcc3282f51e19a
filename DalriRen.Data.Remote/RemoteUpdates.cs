/*
 * Talks to a remote API for update and upgrade information and server alerts, and probes a
 * comma-separated list of hosts for reachability. The two fetch methods go through the inherited
 * GetJsonAsync with the token and a platform entry, and turn any exception into a null result.
 * SendAlertToServer posts a JSON body through Flurl with its own headers and reports a failure as
 * a text message. IsServerReachable sends one HTTP GET per host concurrently and returns one JSON
 * status string per host, in input order.
 */
using DalriRen.Common.Helpers;
using DalriRen.Common.Interfaces;
using DalriRen.Common.Models;
using Flurl.Http;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace DalriRen.Data.Remote
{
    public class RemoteUpdates : RemoteBase, Common.Interfaces.IRemoteData.IRemoteUpdates
    {
        #region Properties

        /// <summary>
        /// Built anew from BaseUrl on each access, and carries the running app version in the query
        /// string.
        /// </summary>
        private string CheckUpdatesUrl => $"{BaseUrl}/utilities/checkupdates?dev=1&new=1&currentveersion={Constants.AppVersion}";

        private string UpgradeUrl => $"{BaseUrl}/upgrade?dev=1&new=1";

        #endregion

        #region Methods

        public async Task<AppUpdate> FetchUpdates(string token)
        {
            // Any exception is swallowed, so callers must treat null as a failed fetch; the last
            // argument is 300 here and 5 in FetchUpgradeData.
            try
            { return await GetJsonAsync<AppUpdate>(CheckUpdatesUrl, token, new Dictionary<string, object>() { { PlatformKey, Platform } }, 300); }
            catch { }
            return null;
        }

        public async Task<ResponseRoot<UpgradeData>> FetchUpgradeData(string token)
        {
            try
            { return await GetJsonAsync<ResponseRoot<UpgradeData>>(UpgradeUrl, token, new Dictionary<string, object>() { { PlatformKey, Platform } }, 5); }
            catch { }
            return null;
        }

        public async Task<List<string>> SendAlertToServer(string token, string dnsList, string typeDesc, string protocol, string serverJson)
        {
            // Stays empty when the post succeeds, because the response text is read but not
            // stored; only the catch adds an entry.
            var responses = new List<string>();
            string alertUrl = $"{BaseUrl}/servers/alert";

            try
            {
                // A null or empty serverJson becomes an empty object; otherwise it is parsed so it
                // is sent as a nested object rather than a quoted string, and invalid JSON throws
                // into the catch.
                var body = new
                {
                    type = dnsList,
                    protocol = protocol,
                    type_desc = typeDesc,
                    server = string.IsNullOrEmpty(serverJson) ? (object)new { } : Newtonsoft.Json.JsonConvert.DeserializeObject<object>(serverJson)
                };

                await alertUrl
                    .WithHeaders(new Dictionary<string, string>()
                    {
                    { "Accept", "application/json" },
                    { "X-Platform", Platform },
                    { "Authorization", $"Bearer {token}" },
                    { "X-Application-Build-Number", $"{Constants.AppVersion}" }
                    }, true)
                    .PostJsonAsync(body)
                    .ReceiveString();
            }
            catch (Exception ex)
            {
                responses.Add("Error for DNS " + dnsList + ": " + ex.Message);
            }

            return responses;
        }

        public async Task<List<string>> IsServerReachable(string dnsList, int timeoutSeconds = 10)
        {
            var result = new List<string>();

            if (string.IsNullOrWhiteSpace(dnsList))
            {
                return result;
            }

            // For example, "a.x, ,b.y" yields ["a.x", "b.y"], and the blank middle entry is
            // dropped.
            var items = dnsList
                .Split(',')
                .Select(d => d.Trim())
                .Where(d => !string.IsNullOrWhiteSpace(d))
                .ToList();

            if (items.Count == 0)
            {
                return result;
            }

            // Every probe starts at once, and each one maps any outcome to a JSON string, so none
            // of the tasks faults.
            var tasks = items.Select(async (dns) =>
            {
                try
                {
                    // Each probe has its own client, so the timeout applies to each host
                    // separately.
                    using (var httpClient = new HttpClient())
                    {
                        httpClient.Timeout = TimeSpan.FromSeconds(timeoutSeconds);
                        // Takes the text before the first dot, so "eu1.host.net" gives "eu1"; a
                        // name with no dot is used whole.
                        string id = dns.Split('.')[0];

                        string url = $"http://api-{id}.vpncheck.example/_vpn_response_check.php";
                        var res = await httpClient.GetAsync(url);
                        if (res.IsSuccessStatusCode)
                        {
                            return Newtonsoft.Json.JsonConvert.SerializeObject(new
                            {
                                code = (int)res.StatusCode,
                                message = "DNS: " + dns + " | Success"
                            });
                        }
                        else
                        {
                            return Newtonsoft.Json.JsonConvert.SerializeObject(new
                            {
                                code = (int)res.StatusCode,
                                message = $"DNS: {dns} | HTTP Error: {res.StatusCode}"
                            });
                        }
                    }
                }
                catch (HttpRequestException)
                {
                    // These codes are set locally, not returned by a server: a request exception
                    // gives 404, a cancellation (which includes the client timeout) gives 408, and
                    // anything else gives 500.
                    return Newtonsoft.Json.JsonConvert.SerializeObject(new
                    {
                        code = 404,
                        message = "Not Found"
                    });
                }
                catch (TaskCanceledException)
                {
                    return Newtonsoft.Json.JsonConvert.SerializeObject(new
                    {
                        code = 408,
                        message = "Request Server Timeout"
                    });
                }
                catch (Exception)
                {
                    return Newtonsoft.Json.JsonConvert.SerializeObject(new
                    {
                        code = 500,
                        message = "Internal Server Error"
                    });
                }
            });
            // Task.WhenAll returns results in the same order as items, so each entry lines up with
            // its host.
            var results = await Task.WhenAll(tasks);
            result.AddRange(results);
            return result;
        }

        #endregion
    }
}
