/*
 * Wraps one HttpClient so that requests carry an app version header and an optional session header
 * and never throw to the caller. AddSessionToken sets default headers, which go out on every later
 * request through this client, so it has to run before the calls it should affect. Transport
 * failures come back as a synthetic 500 response whose content is the exception message. A POST or
 * PUT answered with 401 logs the user off through the account service before the response is
 * returned.
 */
using Microsoft.Extensions.Logging;
using System.Net;
using DORRIMEX.CMS.Common.Interfaces;
using Microsoft.Extensions.Configuration;

namespace DORRIMEX.CMS.Client.Services
{
    public class ClientHttpService
    {
        private readonly IAccountService _accountService;
        private readonly HttpClient _httpClient;
        private ILogger<ClientHttpService> _logger;
        private readonly IConfiguration _configuration;

        public ClientHttpService(IAccountService accountService,
                                 HttpClient httpClient,
                                 ILogger<ClientHttpService> logger, IConfiguration configuration)
        {
            _accountService = accountService;
            _httpClient = httpClient;
            _logger = logger;
            _configuration = configuration;
        }

        public void AddSessionToken(Guid? sessionId)
        {
            // The version header is added once, from the "Version" configuration value, and left
            // alone on later calls.
            if(!_httpClient.DefaultRequestHeaders.Contains("App-Version"))
            {
                _httpClient.DefaultRequestHeaders.Add("App-Version", _configuration["Version"]);
            }

            // Removing the header first keeps a single Session-Id value, since Add would otherwise
            // append a second one. Passing null clears the header entirely.
            if (_httpClient.DefaultRequestHeaders.Contains("Session-Id"))
            {
                _httpClient.DefaultRequestHeaders.Remove("Session-Id");
            }
            if (sessionId.HasValue)
            {
                _httpClient.DefaultRequestHeaders.Add("Session-Id", sessionId.ToString());
            }
        }

        /// <summary>
        /// GET requests never trigger a log-off, even when the answer is 401.
        /// </summary>
        public async Task<HttpResponseMessage> GetAsync(string url)
        {
            try
            {
                return await _httpClient.GetAsync(url);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"{nameof(GetAsync)} failed");
                // The built response replaces the exception, so callers only need to check the
                // status code, and its content carries the exception text.
                return new HttpResponseMessage()
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    Content = new StringContent(ex.Message)
                };
            }
        }

        /// <summary>
        /// Because the catch takes any Exception, cancelling the token yields the same 500 response
        /// instead of an OperationCanceledException.
        /// </summary>
        public async Task<HttpResponseMessage> GetAsync(string url, CancellationToken token)
        {
            try
            {
                return await _httpClient.GetAsync(url, token);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"{nameof(GetAsync)} failed");
                return new HttpResponseMessage()
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    Content = new StringContent(ex.Message)
                };
            }
        }

        public async Task<HttpResponseMessage> PostAsync(string url, HttpContent httpContent)
        {
            try
            {
                var response = await _httpClient.PostAsync(url, httpContent);
                // Only POST and PUT react to 401. LogOff is called with false, and the 401
                // response is still returned to the caller afterwards.
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    await _accountService.LogOff(false);
                }
                return response;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"{nameof(PostAsync)} failed");
                return new HttpResponseMessage()
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    Content = new StringContent(ex.Message)
                };
            }
        }

        public async Task<HttpResponseMessage> PutAsync(string url, HttpContent httpContent)
        {
            try
            {
                var response = await _httpClient.PutAsync(url, httpContent);
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    await _accountService.LogOff(false);
                }
                return response;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "PutAsyc failed");
                return new HttpResponseMessage()
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    Content = new StringContent(ex.Message)
                };
            }
        }
    }
}
