/*
 * Calls the remote API endpoints under BaseUrl for servers, favourites, notifications, the live
 * version, feedback, sign-up, login, product packages and feedback subjects. Most calls go through
 * Flurl string extensions with a bearer token and the common headers from RemoteBase. Six methods
 * catch every exception and return null. The login, products, subjects and user-feedback methods
 * instead write details to the console and then rethrow or wrap the error. Login regenerates the
 * platform token first, so the X-PLATFORM-TOKEN header built afterwards carries the new value.
 */
using DalriRen.Common.Helpers;
using DalriRen.Common.Interfaces.ILocalData;
using DalriRen.Common.Interfaces.IRemoteData;
using DalriRen.Common.Models;
using Flurl.Http;
using Flurl.Http.Content;
using Flurl.Util;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace DalriRen.Data.Remote
{
    public class RemoteServers : RemoteBase, IRemoteServers
    {
        private string AuthenticateUrl => BaseUrl + "/authenticate";
        private string GetServersUrl => BaseUrl + "/servers";
        private string FavoritesUrl => BaseUrl + "/favourites";
        private string FeedbackUrl => BaseUrl + "/feedback";
        private string NotificationUrl => BaseUrl + "/notifications";
        private string SignupUrl => BaseUrl + "/signup";
        private string LiveVersionUrl => BaseUrl + "/app/version";
        private string DownloadBaseUrlLive => DownloadBaseUrl ?? "";

        /// <summary>
        /// Adds "?dev=1" to the servers request and appends every outcome to log2.txt. A success
        /// writes the indented Product and a failure writes the message and stack trace, so the
        /// file grows with each call.
        /// </summary>
        public async Task<ResponseRoot<List<ServerGroup>>> GetServers(string token)
        {
            string logFolder = @"C:\log1";
            string logFile = Path.Combine(logFolder, "log2.txt");

            // The folder is created outside the try block, so a failure to create it propagates to
            // the caller instead of returning null.
            if (!Directory.Exists(logFolder))
            {
                Directory.CreateDirectory(logFolder);
            }
            try
            {
                // --- SUCCESS LOG ---
                var result = await (GetServersUrl + "?dev=1").WithOAuthBearerToken(token).WithHeaders(GetCommonHeaders())
                  .GetJsonAsync<ResponseRoot<List<ServerGroup>>>();

                File.AppendAllText(logFile,
                    $"{DateTime.Now} | SUCCESS Response:{Environment.NewLine}" +
                    $"{JsonConvert.SerializeObject(result.Product, Formatting.Indented)}{Environment.NewLine}"
                );

                return result;
            }
            catch (Exception ex)
            {
                // --- ERROR LOG ---
                File.AppendAllText(logFile,
                    $"{DateTime.Now} | ERROR: {ex.Message}{Environment.NewLine}" +
                    $"{ex.StackTrace}{Environment.NewLine}"
                );

                return null;
            }

        }
        /// <summary>
        /// Posts the server id and returns the parsed ResponseRoot typed as object. Any failure
        /// returns null.
        /// </summary>
        public async Task<object> ToggleFavorite(string token, int serverId)
        {
            try
            {
                return await (FavoritesUrl ?? "")
                    .WithOAuthBearerToken(token).WithHeaders(GetCommonHeaders())
                    .PostJsonAsync(new { ServerId = serverId })
                    .ReceiveJson<ResponseRoot<object>>();
            }
            catch { return null; }
        }

        /// <summary>
        /// Authenticated GET of the notification list, returning null on any exception.
        /// </summary>
        public async Task<ResponseRoot<List<NotificationData>>> GetNotifications(string token)
        {
            try
            {
                return await NotificationUrl.WithOAuthBearerToken(token).WithHeaders(GetCommonHeaders())
                    .GetJsonAsync<ResponseRoot<List<NotificationData>>>();
            }
            catch { return null; }
        }

        public async Task<ResponseRoot<AppVersionData>> GetLiveVersion(string token)
        {
            try
            {
                // Sends only the X-PLATFORM header instead of the full common header set.
                var result = await LiveVersionUrl.WithOAuthBearerToken(token).WithHeaders(GetCommonHeadersPlatform())
                     .GetJsonAsync<ResponseRoot<AppVersionData>>();
                // Prefixes the returned file name with the download base URL. If Data is null this
                // line throws, and the catch returns null.
                result.Data.FileName = DownloadBaseUrlLive + result.Data.FileName;
                return result;
            }
            catch (Exception)
            {
                return null;
            }

        }

   

        /// <summary>
        /// The request body contains only rating, server id, server IP and protocol.
        /// </summary>
        public async Task<object> SendFeedback(int rating, int serverId, string serverIp, string protocol, string platformToken, string token)
        {
            try
            {
                return await FeedbackUrl.WithOAuthBearerToken(token).WithHeaders(GetCommonHeaders())
                    .PostJsonAsync(new
                    {
                        Rating = rating,
                        ServerId = serverId,
                        ServerIp = serverIp,
                        Protocol = protocol,
                    })
                    .ReceiveJson<ResponseRoot<object>>();
            }
            catch { return null; }
        }

       

        /// <summary>
        /// Sends no bearer token because the user has none yet. Failures return null.
        /// </summary>
        public async Task<ResponseRoot<UserData>> SignUp(string email, string password, string name)
        {
            try
            {
                return await SignupUrl.WithHeaders(GetCommonHeaders())
                    .PostJsonAsync(new { Email = email, Password = password, Name = name })
                    .ReceiveJson<ResponseRoot<UserData>>();
            }
            catch { return null; }
        }
        public async Task<ResponseRoot<UserData>> AuthenticateAndGetSevers(string platformToken, string email, string password, string osDetails)
        {
            try
            {
                // Generate dynamic platform token
                GenerateXPlatformTokenWithTime(email);

                // Build request body
                var requestBody = new
                {
                    email = email,
                    password = password,
                    xPlatform = "windows",
                    x_platform_os = osDetails,
                    x_platform = 1
                };

                // GetCommonHeaders is evaluated after GenerateXPlatformTokenWithTime has run, so
                // this request carries the freshly generated token.
                return await AuthenticateUrl
                    .WithHeaders(GetCommonHeaders())
                    .PostJsonAsync(requestBody)
                    .ReceiveJson<ResponseRoot<UserData>>();
            }

            catch (FlurlHttpException ex)
            {
                // StatusCode is nullable and stays null when no response was received.
                var statusCode = ex.StatusCode;
                var errorResponse = await ex.GetResponseStringAsync(); // FULL API response

                // REQUEST LOG
                var requestUrl = ex.Call?.Request?.Url;
                var requestHeaders = ex.Call?.Request?.Headers;

                // RESPONSE LOG
                var responseHeaders = ex.Call?.Response?.Headers;

                // Rebuilds the request body with the password masked, so it can be printed to the
                // console.
                var requestBodyData = new
                {
                    email = email,
                    password = "***",
                    xPlatform = "windows",
                    x_platform_os = osDetails,
                    x_platform = 1
                };

                string requestBodyJson = JsonConvert.SerializeObject(requestBodyData);

                Console.WriteLine("🔹 REQUEST URL: " + requestUrl);
                Console.WriteLine("🔹 REQUEST HEADERS:");
                // Request and response headers are null when the failed call has no request or
                // response, so each loop is guarded.
                if (requestHeaders != null)
                    foreach (var head in requestHeaders)
                        Console.WriteLine($"   {head.Name}: {head.Value}");

                Console.WriteLine("🔹 REQUEST BODY:");
                Console.WriteLine(requestBodyJson);

                Console.WriteLine("🔹 RESPONSE STATUS CODE: " + statusCode);
                Console.WriteLine("🔹 RESPONSE HEADERS:");
                if (responseHeaders != null)
                    foreach (var head in responseHeaders)
                        Console.WriteLine($"   {head.Name}: {head.Value}");

                Console.WriteLine("🔹 RESPONSE BODY:");
                Console.WriteLine(errorResponse);
                // Rethrows with the original stack trace, so callers still receive the
                // FlurlHttpException after the details are logged.
                throw;
            }
            catch (Exception ex)
            {
                // Covers exceptions that are not FlurlHttpException. The message is logged and the
                // exception is rethrown unchanged.
                Console.WriteLine("❌ GENERAL EXCEPTION: " + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Authenticated GET of the product packages, which logs the URL before calling it.
        /// </summary>
        public async Task<ResponseRoot<List<ProductPackages>>> GetProductsPackage(string token)
        {
            try
            {
                // API endpoint
                string url = BaseUrl + "/products";
                Console.WriteLine($"Calling URL: {url}");

                // Send GET request
                return await url.WithOAuthBearerToken(token)
                                .WithHeaders(GetCommonHeaders())
                                .GetJsonAsync<ResponseRoot<List<ProductPackages>>>();
            }
            catch (FlurlHttpException ex)
            {
                var status = ex.StatusCode;
                var error = await ex.GetResponseStringAsync();
                Console.WriteLine($"HTTP {status} Error: {error}");
                // Replaces the Flurl exception with a plain Exception whose message holds the
                // status and body. The original is not kept as its inner exception.
                throw new Exception($"API call failed with HTTP {status}: {error}");
            }
            catch (Exception ex)
            {
                Console.WriteLine("Unexpected Error: " + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Returns a new FlurlClient over a new HttpClient on every call, so callers own it and
        /// should dispose it.
        /// </summary>
        private IFlurlClient GetFlurlClient()
        {
            return new FlurlClient(new HttpClient(new HttpClientHandler()));
        }


        public async Task<SubjectResponseRoot> GetSubjectSuggestionDropDown(string token)
        {
            try
            {
                // Uses a dedicated FlurlClient inside a using block, so it is disposed after the
                // response has been parsed.
                using (var flurlClient = new FlurlClient(new HttpClient(new HttpClientHandler())))
                {
                    string url = BaseUrl + "/subjects";
                    Console.WriteLine($"Calling URL: {url}");

                    return await flurlClient.Request(url)
                                             .WithOAuthBearerToken(token)
                                             .WithHeaders(GetCommonHeaders())
                                             .GetJsonAsync<SubjectResponseRoot>();
                }
            }
            catch (FlurlHttpException ex)
            {
                var statusCode = ex.StatusCode;
                var errorResponse = await ex.GetResponseStringAsync();
                Console.WriteLine($"HTTP {statusCode} Error: {errorResponse}");
                throw new Exception($"API call failed with HTTP {statusCode}: {errorResponse}");
            }
            catch (Exception ex)
            {
                Console.WriteLine("Unexpected Error: " + ex.Message);
                throw;
            }
        }


        /// <summary>
        /// Posts the chosen subject id and the feedback text as subject_id and feedback. Errors are
        /// handled like the products call.
        /// </summary>
        public async Task<FeedbackResponse> PostResponseofFeedback(int id, string suggestiontext)
        {
            try
            {
                using (var flurlClient = GetFlurlClient())
                {

                    // API endpoint
                    string url = BaseUrl + "/user-feedback";
                    Console.WriteLine($"Calling URL: {url}");

                    // Request body
                    var body = new
                    {
                        subject_id = id,
                        feedback = suggestiontext
                    };
                    // The bearer token comes from the locally stored user data instead of a
                    // parameter, so this call relies on a token having been saved already.
                    var token = IoC.Get<ILocalUserData>().GetToken();
                    return await flurlClient.Request(url)
                                             .WithOAuthBearerToken(token)
                                             .WithHeaders(GetCommonHeaders())
                                             .PostJsonAsync(body)
                                             .ReceiveJson<FeedbackResponse>();
                }
            }
            catch (FlurlHttpException ex)
            {
                var statusCode = ex.StatusCode;
                var errorResponse = await ex.GetResponseStringAsync();
                Console.WriteLine($"HTTP {statusCode} Error: {errorResponse}");
                throw new Exception($"API call failed with HTTP {statusCode}: {errorResponse}");
            }
            catch (Exception ex)
            {
                Console.WriteLine("Unexpected Error: " + ex.Message);
                throw;
            }
        }

    }
}
