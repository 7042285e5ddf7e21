/*
 * Asynchronous HTTP contract that returns response bodies as strings for POST and GET requests to
 * relative URLs.
 */
using System;
using System.Threading.Tasks;

namespace IxvoMex.Model.Interfaces
{
    public interface IHttpClient
    {
        /// <summary>
        /// Payload and request identifier are optional and default to null.
        /// </summary>
        Task<String> MakePostRequestAsync(String relativeURL, String payload = null, String requestUnquieIdentifier = null);
        Task<String> MakeGetRequestAsync(String relativeURL);
    }

}
