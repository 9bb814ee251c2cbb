/*
 * Replaces the whole contents of an entity's table with a given list.
 */
using System.Collections.Generic;
using SQLite;
using Xamarin.Forms.Internals;
using PreserveAttribute = Xamarin.Forms.Internals.PreserveAttribute;

namespace LeistungApp.Extentions
{
    [Preserve(AllMembers = true)]
    public static class SQLiteExtensions
    {
        public static bool SafeInsertAll<T>(this SQLiteConnection sqlite, IList<T> data, bool runInTransaction = true) where T : new()
        {
            // Null input returns false and leaves the table untouched. An empty list still drops
            // and recreates the table, leaving it empty.
            if (data is null)
            {
                return false;
            }

            // zuerst Tabelle löschen
            sqlite.DropTable<T>();
            // neu anlegen
            sqlite.CreateTable<T>();
            try
            {
                // Daten einspielen
                sqlite.InsertAll(data, runInTransaction);
            }
            catch (SQLiteException ex)
            {
                // on error: dann Insert oder Update (Spielregeln beachten, dauert länger)
                if (ex.Result == SQLite3.Result.Constraint)
                {
                    // A constraint failure, such as two items sharing a primary key, falls back to
                    // row-by-row InsertOrReplace, so later duplicates overwrite earlier ones.
                    foreach (var item in data)
                    {
                        sqlite.InsertOrReplace(item);
                    }

                    return true;
                }

                // Other errors propagate after the table has already been dropped and recreated.
                throw;
            }

            return true;
        }
    }
}
