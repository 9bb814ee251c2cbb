/*
 * Json.NET property-name table that stores names it has not seen, up to a fixed count, so repeated
 * names return the same string instance.
 */
using Newtonsoft.Json;

namespace LeistungApp.Controllers.API.JSON
{
    public class AutomaticJsonNameTable : DefaultJsonNameTable
    {
        int _nAutoAdded;
        readonly int _maxToAutoAdd;

        public AutomaticJsonNameTable(int maxToAdd)
        {
            _maxToAutoAdd = maxToAdd;
        }

        public override string Get(char[] key, int start, int length)
        {
            string value = base.Get(key, start, length);
            // After the limit, unknown names return null and the reader allocates its own string:
            // with a limit of 100, the 101st new name is not stored.
            if (value == null && _nAutoAdded < _maxToAutoAdd)
            {
                value = new string(key, start, length);
                base.Add(value);
                _nAutoAdded++;
            }
            return value;
        }
    }
}
