/*
 * Opens a new SQLite connection on each call, always to the same database file in the app's files
 * directory.
 */
using System.IO;
using Android.Content;
using Flamingo.Data.DL;
using SQLite.Net;

namespace Flamingo.Droid.Platform
{
	public class SQLiteAndroid : ISQLite
	{
		readonly Context _context;

		public SQLiteAndroid (Context context)
		{
			_context = context;
		}

		public SQLiteConnection GetConnection ()
		{
			return new SQLiteConnection (Path.Combine (_context.FilesDir.AbsolutePath, "flamingo.db3"));
		}
	}
}
