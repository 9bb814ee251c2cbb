using System;
using System.Net.Http;

namespace LeistungApp.Adapters
{
    public interface INativeHttpAdapter
    {
        /// <summary>
        /// The platform's network handler.
        /// </summary>
        HttpMessageHandler HttpMessageHandler { get; }

        TimeSpan ServerTimeout { get; }
    }
}
