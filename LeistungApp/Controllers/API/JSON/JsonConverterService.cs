/*
 * Deserializes JSON from a stream into a requested type with one shared Json.NET serializer. Only
 * types in the eligible set get the shared name table and pooled buffers on their reader; all
 * others are read with Json.NET defaults.
 */
using LeistungApp.Models;

using System;
using System.IO;
using System.Collections.Generic;

using Newtonsoft.Json;

namespace LeistungApp.Controllers.API.JSON
{
    public class JsonConverterService : IJsonConverterService
    {
        readonly JsonSerializer _serializer;
        readonly IArrayPool<char> _jsonArrayPool;
        readonly DefaultJsonNameTable _jsonNameTable;

        readonly HashSet<Type> _eligibleForJsonNameTable;

        public JsonConverterService()
        {
            _serializer = new JsonSerializer();
            _jsonArrayPool = new JsonArrayPool();
            _jsonNameTable = new AutomaticJsonNameTable(100);
            _eligibleForJsonNameTable = new HashSet<Type>();
        }

        public T Deserialize<T>(Stream stream)
        {
            // Disposing the StreamReader closes the caller's stream, so it cannot be read again
            // after this returns.
            using (var sr = new StreamReader(stream))
            using (var jtr = new JsonTextReader(sr))
            {
                if (ShouldUseJsonNameTable<T>())
                {
                    jtr.PropertyNameTable = _jsonNameTable;
                    jtr.ArrayPool = _jsonArrayPool;
                }

                return _serializer.Deserialize<T>(jtr);
            }
        }

        bool ShouldUseJsonNameTable<T>() => _eligibleForJsonNameTable.Contains(typeof(T));
	}
}
