/*
 * Contract for running work against a SQLiteConnection that the service supplies, sync or async,
 * with or without a result. CallerMemberName fills the tag with the calling member's name unless
 * one is given. Exceptions thrown inside any call are raised through Error.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

using SQLite;

namespace LeistungApp.Controllers.Database
{
    public interface IDatabaseService
    {
        /// <summary>
        /// Raised for every exception thrown inside a RunInContext call.
        /// </summary>
        event EventHandler<ErrorEventArgs> Error;

        T RunInContext<T>(Func<SQLiteConnection, T> func, [CallerMemberName]string tag = "");

        void RunInContext(Action<SQLiteConnection> func, [CallerMemberName]string tag = "");

        Task<T> RunInContextAsync<T>(Func<SQLiteConnection, Task<T>> func, [CallerMemberName]string tag = "");

        Task RunInContextAsync(Func<SQLiteConnection, Task> func, [CallerMemberName]string tag = "");
    }
}
