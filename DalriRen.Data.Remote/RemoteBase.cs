/*
 * Provides the shared pieces for the remote API classes: the header sets sent with requests, a
 * time-stamped platform token, an OS description read from the registry, and HttpClient helpers
 * for GET and multipart POST. GenerateXPlatformTokenWithTime stores its token in
 * Constants.PlatformToken, and GetCommonHeaders reads that value each time it is called, so
 * requests carry the most recently generated token. Each helper request builds and disposes its
 * own HttpClient, which GetClient sets up with a bearer token, no-cache and any extra headers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Threading.Tasks;
using DalriRen.Common.Helpers;
using DalriRen.Common.Interfaces.ILocalData;
using Microsoft.Win32;

namespace DalriRen.Data.Remote
{
    public abstract class RemoteBase
    {
        /// <summary>
        /// Read from Constants on every access, so a change to Constants.ApiUrl applies to URLs
        /// built afterwards.
        /// </summary>
        protected string BaseUrl => Constants.ApiUrl;
        protected const string Platform = "windows";
        protected const string PlatformKey = "x-platform";
        /// <summary>
        /// Unlike BaseUrl, this is a field, so the version string is captured once when the
        /// instance is created.
        /// </summary>
        protected string BuildNumber=  Constants.AppVersion.ToString();
        protected string DownloadBaseUrl => "https://downloads.vpnprovider.example/download/";
        
        private const string	AUTHORIZATION = "Authorization";
        private const string BEARER = "Bearer";
        private const string XApplicationBuildNumber = "X-Application-Build-Number";
        private const string XPlatformBuildNumber = "X-PLATFORM-Build-Number";
        /// <summary>
        /// Builds a new dictionary on every call, so it re-reads the current platform token,
        /// queries the registry through GetOSDetails, and looks up the selected language each time.
        /// </summary>
        public Dictionary<string, string>  GetCommonHeaders()
        {
            return new Dictionary<string, string>
            {
                { PlatformKey, Platform},
                { "X-PLATFORM-TOKEN", Constants.PlatformToken },
                { XApplicationBuildNumber, BuildNumber },
                { XPlatformBuildNumber, GetOSDetails() },
                { "ContentLanguage", GetLanguage() }

            };
        }
        /// <summary>
        /// Carries only the platform name, and under "X-PLATFORM" rather than the lowercase
        /// PlatformKey used in GetCommonHeaders.
        /// </summary>
        public Dictionary<string, string> GetCommonHeadersPlatform()
        {
            return new Dictionary<string, string>
            {
                { "X-PLATFORM", Platform},
            };
        }
        public string GetLanguage()
        {
            // Takes the second dot-separated part of the selected language. A null selection
            // yields null, and a value with no dot makes the [1] index throw
            // IndexOutOfRangeException.
            return IoC.Get<ILocalMiscData>().GetSelectedLanguage()?.Split('.')[1];
        }
        /// <summary>
        /// Returns null for a null or empty email and leaves Constants.PlatformToken unchanged in
        /// that case. Otherwise "a.b_c@d" becomes "abcd", followed by "_", 17 digits of local time,
        /// "_" and 10 random characters.
        /// </summary>
        public static string GenerateXPlatformTokenWithTime(string email)
        {
          
            if (string.IsNullOrEmpty(email))
                return null;
            // 1. Remove "@", "." and "_" from the email
            string cleanEmail = email.Replace("@", "").Replace(".", "").Replace("_", "");

            // 2. Get current datetime in format: yyyyMMddHHmmssfff
            string timePart = DateTime.Now.ToString("yyyyMMddHHmmssfff");

            // 3. Generate 10 chars simple random string
            string simpleRandom = GenerateRandomString(10);

            // 4. Combine
            string token = $"{cleanEmail}_{timePart}_{simpleRandom}";
            // Stored globally so that later GetCommonHeaders calls send this token as
            // X-PLATFORM-TOKEN.
            Constants.PlatformToken = token;
            return token;
        }

        private static string GenerateRandomString(int length)
        {
            var chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            var bytes = new byte[length];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(bytes);
            // Each random byte picks a character by its remainder modulo 62. For example, byte 200
            // gives 200 % 62 = 14, which is 'o'.
            return new string(bytes.Select(b => chars[b % chars.Length]).ToArray());
        }

        /// <summary>
        /// Returns "Unidentified" when ProductName is missing, including when the registry key
        /// cannot be opened, and also when any registry access throws.
        /// </summary>
        private string GetOSDetails()
        {
            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");
                var productName = key?.GetValue("ProductName")?.ToString();
                var displayVersion = key?.GetValue("DisplayVersion")?.ToString();
                var buildNumber = key?.GetValue("CurrentBuild")?.ToString();
                key?.Close();

                // If registry keys are null, return early
                if (productName == null)
                    return "Unidentified";

                return GetDetailsString(productName, displayVersion, buildNumber);
            }
            catch
            {
                return "Unidentified";
            }
        }

        /// <summary>
        /// Joins the non-null parts with underscores. "Windows 10 Pro", "22H2" and a null build
        /// give "Windows 10 Pro_22H2_", and Trim removes the trailing underscore.
        /// </summary>
        private string GetDetailsString(string productname, string displayVersion, string osbuild)
        {
            var retVal = new System.Text.StringBuilder();
            if (productname != null)
                retVal.Append($"{productname}_");
            if (displayVersion != null)
                retVal.Append($"{displayVersion}_");
            if (osbuild != null)
                retVal.Append($"{osbuild}");
            return retVal.ToString().Trim('_');
        }
        /// <summary>
        /// The status code is not checked, so whatever body the server returns is passed to
        /// FromJson.
        /// </summary>
        protected async Task<T> GetJsonAsync<T>(string url, string token, Dictionary<string, object> headers = null, int timeoutInSeconds = 300)
        {
            using (var client = GetClient(token, headers, timeoutInSeconds))
            {
                var response = await client.GetAsync(url);
                var responseString = await response?.Content?.ReadAsStringAsync();
                return responseString.FromJson<T>();
            }
        }

        /// <summary>
        /// Sends no authorization or custom headers and uses HttpClient's default timeout.
        /// </summary>
        protected async Task<T> GetJsonAsync<T>(string url)
        {
            using (var client = new HttpClient())
            {
                var response = await client.GetAsync(url);
                var responseString = await response?.Content?.ReadAsStringAsync();
                return responseString.FromJson<T>();
            }
        }
        private HttpClient GetClient(string token, Dictionary<string, object> headers = null, int timeoutInSeconds = 300)
        {
            HttpClient client = new HttpClient();
            // Only shorter timeouts are applied. Passing 30 sets 30 seconds, while 300 or more
            // leaves HttpClient's default of 100 seconds.
            if (timeoutInSeconds < 300)
            client.Timeout = TimeSpan.FromSeconds(timeoutInSeconds);
            client.DefaultRequestHeaders.CacheControl = new CacheControlHeaderValue
            {
                NoCache = true
            };

            client.DefaultRequestHeaders.Add(AUTHORIZATION, $"{BEARER} {token}");
            if (headers != null)
                headers?.ToList()?.ForEach(x => client.DefaultRequestHeaders.Add(x.Key, x.Value?.ToString()));
            return client;
        }

       
        /// <summary>
        /// Returns the response body on success. Any non-success status throws an Exception that
        /// includes the status code and the body.
        /// </summary>
        protected async Task<string> PostFormDataAsync(string url, Dictionary<string, string> formData, string token, Dictionary<string, object> headers = null, int timeoutInSeconds = 300)
        {
            using (var client = GetClient(token, headers, timeoutInSeconds))
            using (var content = new MultipartFormDataContent())
            {
                foreach (var field in formData)
                {
                    // Each dictionary entry becomes one form part, with the key as the field name
                    // and the value as plain string content.
                    content.Add(new StringContent(field.Value), field.Key);
                }

                var response = await client.PostAsync(url, content);
                var responseContent = await response.Content.ReadAsStringAsync();

                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception($"Form POST failed: {response.StatusCode}, {responseContent}");
                }

                return responseContent;
            }
        }
    }
}
