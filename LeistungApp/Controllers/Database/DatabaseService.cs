/*
 * Owns the app's single SQLite connection and serializes all access to it. Callers pass a delegate
 * to RunInContext or RunInContextAsync; each call takes the one-slot semaphore, opens the database
 * and creates its tables on first use, runs the delegate with the connection, and releases the
 * semaphore. Exceptions from opening or from the delegate do not propagate: they raise Error, go
 * to the exception reporter tagged with the calling member's name, and the caller gets default(T).
 * Dispose closes the connection; the next call reopens it.
 */
using LeistungApp.Adapters;
using LeistungApp.Models;
using LeistungApp.Models.TimeRecording;

using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

using SQLite;
using System.Runtime.CompilerServices;

namespace LeistungApp.Controllers.Database
{
    public class DatabaseService : IDatabaseService, IDisposable
    {
        const string DB_FILENAME = "LeistungApp.db3";

        readonly IAppStorageAdapter       _appStorageAdapter;
        readonly IExceptionReporterAdapter _exceptionReporterAdapter;

        /// <summary>
        /// A count of one lets only one delegate use the connection at a time; it is not reentrant,
        /// so calling RunInContext from inside a delegate waits forever.
        /// </summary>
        readonly SemaphoreSlim _semaphore;

        public SQLiteConnection _sqlite;

        public DatabaseService(IAppStorageAdapter appStorageAdapter, IExceptionReporterAdapter exceptionReporterAdapter)
        {
            _appStorageAdapter = appStorageAdapter;
            _exceptionReporterAdapter = exceptionReporterAdapter;

            _semaphore = new SemaphoreSlim(1);
        }

        public void Dispose()
        {
            if (_sqlite != null)
            {
                _sqlite.Close();
                _sqlite = null;
            }
        }

        void Init()
        {
            if (_sqlite != null)
                return;

            var path = _appStorageAdapter.GetAppDataPath(DB_FILENAME);
            // storeDateTimeAsTicks makes DateTime columns hold tick counts.
            _sqlite = new SQLiteConnection(path, storeDateTimeAsTicks: true);

            // CreateTable creates each table only when it is missing, so this can run on every new
            // connection.
            _sqlite.CreateTable<User>();
            _sqlite.CreateTable<Projekt>();
            _sqlite.CreateTable<Lohnart>();
            _sqlite.CreateTable<Vorgang>();
            _sqlite.CreateTable<Personal>();
            _sqlite.CreateTable<Material>();
            _sqlite.CreateTable<Rapport>();
            _sqlite.CreateTable<TimeRecordingModel>();
            _sqlite.CreateTable<TimeRecordingEmployeeDetailModel>();
        }

        #region Error Event

        public event EventHandler<ErrorEventArgs> Error;

        void RaiseError(Exception e)
        {
            Error?.Invoke(this, new ErrorEventArgs(e));
        }

        #endregion

        #region IDatabaseService

        /// <summary>
        /// On failure the result is default(T), so a failed query reads as null, zero or false; the
        /// Error event tells a failure apart from an empty result.
        /// </summary>
        public T RunInContext<T>(Func<SQLiteConnection, T> func, [CallerMemberName]string tag = "")
        {
            _semaphore.Wait();

            try
            {
                Init();
                return func(_sqlite);
            }
            catch (Exception e)
            {
                RaiseError(e);
                _exceptionReporterAdapter.Log(e, new[] {nameof(IDatabaseService), tag});
            }
            finally
            {
                _semaphore.Release();
            }

            return default(T);
        }

        public void RunInContext(Action<SQLiteConnection> func, [CallerMemberName]string tag = "")
        {
            _semaphore.Wait();

            try
            {
                Init();
                func(_sqlite);
            }
            catch (Exception e)
            {
                RaiseError(e);
                _exceptionReporterAdapter.Log(e, new[] {nameof(IDatabaseService), tag});
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// The semaphore is held until the delegate's task completes, not just until it starts, so
        /// other callers wait for the whole operation.
        /// </summary>
        public async Task<T> RunInContextAsync<T>(Func<SQLiteConnection, Task<T>> func, [CallerMemberName]string tag = "")
        {
            await _semaphore.WaitAsync();

            try
            {
                Init();
                return await func(_sqlite);
            }
            catch (Exception e)
            {
                RaiseError(e);
                _exceptionReporterAdapter.Log(e, new[] {nameof(IDatabaseService), tag});
            }
            finally
            {
                _semaphore.Release();
            }

            return default(T);
        }

        public async Task RunInContextAsync(Func<SQLiteConnection, Task> func, [CallerMemberName]string tag = "")
        {
            await _semaphore.WaitAsync();

            try
            {
                Init();
                await func(_sqlite);
            }
            catch (Exception e)
            {
                RaiseError(e);
                _exceptionReporterAdapter.Log(e, new[] {nameof(IDatabaseService), tag});
            }
            finally
            {
                _semaphore.Release();
            }
        }

        #endregion
    }
}
