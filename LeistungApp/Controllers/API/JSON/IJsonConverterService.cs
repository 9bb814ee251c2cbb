using System.IO;

namespace LeistungApp.Controllers.API.JSON
{
    public interface IJsonConverterService
    {
        /// <summary>
        /// Reads T from the stream and closes it.
        /// </summary>
        T Deserialize<T>(Stream stream);
    }
}
