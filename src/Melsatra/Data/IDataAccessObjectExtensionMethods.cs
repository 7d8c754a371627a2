using SQLite4Unity3d;

namespace Melsatra.Data
{
  /// <summary>
  /// Create, Save and Remove for every mapped row, on the connection and unit of work that
  /// MTDSQLiteDatabaseService sets when it opens the database.
  /// </summary>
  public static class IDataAccessObjectExtensionMethods
  {
    public static SQLiteConnection Connection { get; set; }

    public static UnitOfWork UnitOfWork { get; set; }

    /// <summary>
    /// Inserts the row at once; an AutoIncrement key is set to the new id before this returns.
    /// </summary>
    public static void Create(this IDataAccessObject dbObject)
    {
      Connection.Insert(dbObject);
    }

    /// <summary>
    /// Records the row in the unit of work; it is written by the next IUnitOfWork.Commit.
    /// </summary>
    public static void Save(this IDataAccessObject dbObject)
    {
      UnitOfWork.RegisterDirty(dbObject);
    }

    /// <summary>
    /// Deletes the row by primary key at once.
    /// </summary>
    public static void Remove(this IDataAccessObject dbObject)
    {
      Connection.Delete(dbObject);
    }
  }
}
