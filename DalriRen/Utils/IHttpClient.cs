/*
 * Declares a minimal HTTP client that gets a string from a Uri or posts name/value pairs to a URL.
 */
using System;
using System.Collections.Specialized;

namespace DalriRen.Utils
{
    public interface IHttpClient
    {
        string GetData(Uri url);
        string PostData(string url, NameValueCollection data);    
    }
}
