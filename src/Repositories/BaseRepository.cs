/*
 * Opens the local SQLite database and makes sure its tables exist before any query runs.
 * Initialize builds one shared instance reached through Instance, which throws until Initialize
 * has been called. Each constructor call, including a subclass's, opens its own connection to the
 * same file.
 */
using System;
using System.Linq;

using SQLite;

using Xamarin.Forms;
using BralaVex.Helper;
using BralaVex.Model;

namespace BralaVex.Repositories
{
    public class BaseRepository
    {
        protected SQLiteAsyncConnection conn;
        static BaseRepository instance;

        /// <summary>
        /// Show the status message when get data from Server.
        /// </summary>
        public string StatusMessage { get; set; }
        public string dbFileName = StorageHelper.GetLocalDBPath();

        public BaseRepository()
        {
            // The true flag stores DateTime values as ticks. The .Wait() calls block until each
            // table exists, so the constructor returns a ready database.
            conn = new SQLiteAsyncConnection(dbFileName, true);
               conn.CreateTableAsync<Categories>().Wait();
               conn.CreateTableAsync<Townships>().Wait();
               conn.CreateTableAsync<Divisions>().Wait();
               conn.CreateTableAsync<Businesses>().Wait();
               conn.CreateTableAsync<BusinessCategory>().Wait();
            conn.CreateTableAsync<LastUpdatedDate>().Wait();
        }

        public static BaseRepository Instance
        {
            get
            {
                if (instance == null)
                {
                    throw new Exception("You must call Initialize before retrieving the singleton for the BaseRepository.");
                }

                return instance;
            }
        }

        public static void Initialize()
        {
            if (instance != null)
                instance.conn.GetConnection().Dispose();

            instance = new BaseRepository();
        }
    }
}
