using System;
using System.Net.Http;
using LeistungApp.Adapters;
using LeistungApp.Controllers.API;
using Xamarin.Android.Net;

namespace LeistungApp.Droid.Adapters
{
    public class NativeHttpAdapter : INativeHttpAdapter
    {
        /// <summary>
        /// Android's own network stack, with every body read through the shared logging handler.
        /// </summary>
        public HttpMessageHandler HttpMessageHandler { get; } = new LoggingHandler(new AndroidClientHandler());

        public TimeSpan ServerTimeout => TimeSpan.FromSeconds(60);
    }
}
