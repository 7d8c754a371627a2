using System.Collections.Generic;
using SQLite4Unity3d;

namespace Melsatra.Data
{
  /// <summary>
  /// Holds the rows saved since the last commit, each once, and writes them as UPDATEs by primary
  /// key. A row that is not in the table changes nothing.
  /// </summary>
  public class UnitOfWork : IUnitOfWork
  {
    private readonly SQLiteConnection _connection;
    private readonly List<IDataAccessObject> _dirtyList = new List<IDataAccessObject>();

    public UnitOfWork(SQLiteConnection connection)
    {
      _connection = connection;
    }

    public void RegisterDirty(IDataAccessObject dbObject)
    {
      if (!_dirtyList.Contains(dbObject))
      {
        _dirtyList.Add(dbObject);
      }
    }

    /// <summary>
    /// Writes the saved rows in the order they were first saved. They stay pending if a write throws.
    /// </summary>
    public void Commit()
    {
      foreach (var dbObject in _dirtyList)
      {
        _connection.Update(dbObject);
      }
      _dirtyList.Clear();
    }
  }
}
