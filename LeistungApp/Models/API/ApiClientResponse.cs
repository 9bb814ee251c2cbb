/*
 * Read-only result wrapper holding data, an error, or both. HasData, HasError and IsOk compare
 * each value against its type's default.
 */
using System;
using System.Collections.Generic;

namespace LeistungApp.Models.API
{
    public class ApiClientResponse<TData, TError>
    {
        private readonly TData _data;
        private readonly TError _error;

        public TData Data => _data;

        public TError Error => _error;

        public String StatusMessage { get; }

        public ApiClientResponse(TData data, TError error)
        {
            _data = data;
            _error = error;
        }

        public ApiClientResponse(TData data)
        {
            _data = data;
            _error = default(TError);
        }

        public ApiClientResponse(TError error)
        {
            _data = default(TData);
            _error = error;
        }

        /// <summary>
        /// An error equal to its default, such as null or 0, counts as no error.
        /// </summary>
        public Boolean HasError => !EqualityComparer<TError>.Default.Equals(Error, default(TError));

        public Boolean HasData => !EqualityComparer<TData>.Default.Equals(Data, default(TData));

        /// <summary>
        /// Data is also required, so a response with neither data nor error is not ok.
        /// </summary>
        public Boolean IsOk => HasData && !HasError;
    }
}
