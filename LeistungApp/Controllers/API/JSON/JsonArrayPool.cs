/*
 * Lets Json.NET rent its char buffers from the shared System.Buffers pool; a rented array may be
 * longer than requested.
 */
using Newtonsoft.Json;

using System.Buffers;

namespace LeistungApp.Controllers.API.JSON
{
    public class JsonArrayPool : IArrayPool<char>
    {
		public char[] Rent(int minimumLength) => ArrayPool<char>.Shared.Rent(minimumLength);
        public void Return(char[] array) => ArrayPool<char>.Shared.Return(array);
	}
}
