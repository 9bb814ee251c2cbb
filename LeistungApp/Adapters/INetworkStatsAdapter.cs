/*
 * Contract for recording how many milliseconds a named network call took.
 */
namespace LeistungApp.Adapters
{
    public interface INetworkStatsAdapter
    {
        void LogNetworkCall(string name, long milliseconds);
    }
}
