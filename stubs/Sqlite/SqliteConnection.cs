// Stand-in for Mono.Data.Sqlite: hands on to Microsoft.Data.Sqlite, which does the work.
using System;

namespace Mono.Data.Sqlite
{
	// Takes Mono's connection strings ("URI=file:path" or "Data Source=path"; Mono's other keys such as Version are dropped).
	public class SqliteConnection : global::Microsoft.Data.Sqlite.SqliteConnection
	{
		public SqliteConnection(string connectionString)
			: base(toMicrosoftConnectionString(connectionString))
		{
		}

		// Mono's sqlite takes "double-quoted" text as a string literal where no column has that name; the game's queries rely on it.
		public override void Open()
		{
			base.Open();
			int result;
			global::SQLitePCL.raw.sqlite3_db_config(Handle, global::SQLitePCL.raw.SQLITE_DBCONFIG_DQS_DML, 1, out result);
		}

		private static string toMicrosoftConnectionString(string connectionString)
		{
			global::Microsoft.Data.Sqlite.SqliteConnectionStringBuilder builder = new global::Microsoft.Data.Sqlite.SqliteConnectionStringBuilder();
			foreach (string part in connectionString.Split(';'))
			{
				int equals = part.IndexOf('=');
				if (equals < 0)
				{
					continue;
				}
				string key = part.Substring(0, equals).Trim().ToLowerInvariant();
				string value = part.Substring(equals + 1).Trim();
				if (key == "uri")
				{
					if (value.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
					{
						value = value.Substring(7);
					}
					else if (value.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
					{
						value = value.Substring(5);
					}
					builder.DataSource = value;
				}
				else if (key == "data source")
				{
					builder.DataSource = value;
				}
			}
			return builder.ToString();
		}
	}
}
