using System.IO;
using SQLite4Unity3d;
using UnityEngine;

namespace Melsatra.Data
{
  /// <summary>
  /// Opens the save database under Application.persistentDataPath. The first time, when the file
  /// is absent, it is created by running the game's database script from StreamingAssets.
  /// </summary>
  public class MTDSQLiteDatabaseService
  {
    public const string DatabaseFileName = "veltevex.db";
    public const string ScriptFileName = "veltevex.sql";

    public SQLiteConnection Connection { get; private set; }

    public string DatabasePath
    {
      get { return Path.Combine(Application.persistentDataPath, DatabaseFileName); }
    }

    /// <summary>
    /// Opens the database and hands its connection and a new unit of work to
    /// IDataAccessObjectExtensionMethods.
    /// </summary>
    public void Open()
    {
      bool exists = File.Exists(DatabasePath);
      Connection = new SQLiteConnection(DatabasePath);
      if (!exists)
      {
        // The script runs in one transaction, so it must not open one itself.
        Connection.BeginTransaction();
        Connection.Execute(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, ScriptFileName)));
        Connection.Commit();
      }
      IDataAccessObjectExtensionMethods.Connection = Connection;
      IDataAccessObjectExtensionMethods.UnitOfWork = new UnitOfWork(Connection);
    }

    /// <summary>
    /// Closes the file; an open transaction and unsaved rows are dropped.
    /// </summary>
    public void Close()
    {
      Connection.Close();
      Connection = null;
      IDataAccessObjectExtensionMethods.Connection = null;
      IDataAccessObjectExtensionMethods.UnitOfWork = null;
    }
  }
}
