/*
 * Copies a SQLite database stored as a Unity text asset under Resources/sqlite into the temporary
 * cache folder, opens a connection to that copy, and runs SQL text against it. The constructor
 * deletes any earlier "whqinfo*.dat" copies, writes a new copy with a random suffix and opens it.
 * querySQL returns a reader, or null on failure, and executeSQL runs statements that return no
 * rows. After Dispose, both query methods do nothing.
 */
using System;
using System.IO;
using UnityEngine;
using System.Data;
using Mono.Data.Sqlite;
public class SQLDatabase
{
    private IDbConnection m_database;

    public SQLDatabase(string path)
    {
        m_database = null;
        TextAsset file = (TextAsset)Resources.Load("sqlite/" + path);
		// Clears copies left by earlier runs. A file that cannot be deleted, for example one still
		// open, is skipped silently.
		string[] filesToBeDestroyed = Directory.GetFiles (UnityEngine.Application.temporaryCachePath,"whqinfo*.dat");
		foreach(string file2KilI in filesToBeDestroyed) {
			try{File.Delete(file2KilI);} catch {}
		}
		// Random.Range with int arguments excludes the maximum, so the suffix runs from 0 to
		// 99999.
		string dbPath = Path.Combine(UnityEngine.Application.temporaryCachePath,"whqinfo"+UnityEngine.Random.Range(0,100000).ToString()+".dat");
		File.WriteAllBytes(dbPath,file.bytes);
		m_database = new SqliteConnection ("URI=file:" + dbPath);

        if (m_database == null)
        {
            return;
        }
        m_database.Open();
    }

    public virtual void Dispose()
    {
        if (m_database == null)
        {
            return;
        }

        m_database.Close();
        m_database = null;
    }

    public IDataReader querySQL(string query)
    {
        if (m_database == null)
        {
            return null;
        }

        IDbCommand cmnd = m_database.CreateCommand();
        cmnd.CommandText = query;
        IDataReader reader = null;
        try
        {
            // Any exception here is logged and turned into a null return, so callers must check
            // for null.
            reader = cmnd.ExecuteReader();
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.ToString());
            reader = null;
        }

        if (reader == null)
        {
            return null;
        }
        return reader;
    }

    public void executeSQL(string query)
    {
        if (m_database == null)
        {
            return;
        }

        IDbCommand cmd2;
        cmd2 = m_database.CreateCommand();
        cmd2.CommandText = query;
        // Unlike querySQL, exceptions from this call are not caught here.
        cmd2.ExecuteNonQuery();

    }
}
