/*
 * Delegating handler that reads request and response bodies as strings around each send, then
 * passes the response on unchanged.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LeistungApp.Controllers.API
{
    public class LoggingHandler : DelegatingHandler
    {
    	public LoggingHandler(HttpMessageHandler innerHandler)
            : base(innerHandler)
        {
        }

    	protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var loggingId = Guid.NewGuid();
            if (request.Content != null)
            {
                // ReadAsStringAsync loads the content into its buffer, so the body can still be
                // sent to the server or read again by later code.
                await request.Content.ReadAsStringAsync();
            }

            var response = await base.SendAsync(request, cancellationToken);
            if (response.Content != null)
            {
                await response.Content.ReadAsStringAsync();
            }

            return response;
        }
    }
}
