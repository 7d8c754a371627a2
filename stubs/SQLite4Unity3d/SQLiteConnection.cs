// Stand-in for the SQLite4Unity3d library: SQLiteConnection over Microsoft.Data.Sqlite, mapping
// classes by their [Table]/[Column] attributes. Identifiers are quoted, values go as parameters.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Data.Sqlite;

namespace SQLite4Unity3d
{
  /// <summary>
  /// One open database file. Every command joins the open transaction, if any.
  /// </summary>
  public class SQLiteConnection
  {
    private SqliteConnection _connection;
    private SqliteTransaction _transaction;

    public bool IsInTransaction
    {
      get { return _transaction != null; }
    }

    /// <summary>Opens the file, creating it when absent. Not pooled, so Close releases the file.</summary>
    public SQLiteConnection(string databasePath)
    {
      var builder = new SqliteConnectionStringBuilder { DataSource = databasePath, Pooling = false };
      _connection = new SqliteConnection(builder.ToString());
      _connection.Open();
    }

    /// <summary>Reads every row of T's table.</summary>
    public IEnumerable<T> Table<T>() where T : new()
    {
      var map = TableMap.Get(typeof(T));
      var result = new List<T>();
      using (var command = CreateCommand("SELECT " + string.Join(", ", map.Columns.Select(c => Quote(c.Name))) + " FROM " + Quote(map.TableName)))
      using (var reader = command.ExecuteReader())
      {
        while (reader.Read())
        {
          var obj = new T();
          for (int i = 0; i < map.Columns.Count; i++)
          {
            if (!reader.IsDBNull(i))
            {
              map.Columns[i].Property.SetValue(obj, ReadValue(reader, i, map.Columns[i].Property.PropertyType));
            }
          }
          result.Add(obj);
        }
      }
      return result;
    }

    /// <summary>Inserts obj without its AutoIncrement key, then sets that key to the new row id.</summary>
    public int Insert(object obj)
    {
      var map = TableMap.Get(obj.GetType());
      var columns = map.Columns.Where(c => !c.AutoIncrement).ToList();
      string sql = columns.Count == 0
        ? "INSERT INTO " + Quote(map.TableName) + " DEFAULT VALUES"
        : "INSERT INTO " + Quote(map.TableName) + " (" + string.Join(", ", columns.Select(c => Quote(c.Name))) + ") VALUES (" + string.Join(", ", columns.Select((c, i) => "@p" + i)) + ")";
      int rows;
      using (var command = CreateCommand(sql, columns.Select(c => c.Property.GetValue(obj)).ToArray()))
      {
        rows = command.ExecuteNonQuery();
      }
      var key = map.Columns.FirstOrDefault(c => c.AutoIncrement);
      if (key != null)
      {
        using (var command = CreateCommand("SELECT last_insert_rowid()"))
        {
          key.Property.SetValue(obj, Convert.ChangeType((long)command.ExecuteScalar(), key.Property.PropertyType));
        }
      }
      return rows;
    }

    /// <summary>Writes every column of obj to the row with its primary key; returns the rows changed.</summary>
    public int Update(object obj)
    {
      var map = TableMap.Get(obj.GetType());
      var columns = map.Columns.Where(c => c != map.PrimaryKey).ToList();
      var values = columns.Select(c => c.Property.GetValue(obj)).ToList();
      values.Add(map.PrimaryKey.Property.GetValue(obj));
      string sql = "UPDATE " + Quote(map.TableName) + " SET " + string.Join(", ", columns.Select((c, i) => Quote(c.Name) + " = @p" + i))
        + " WHERE " + Quote(map.PrimaryKey.Name) + " = @p" + columns.Count;
      using (var command = CreateCommand(sql, values.ToArray()))
      {
        return command.ExecuteNonQuery();
      }
    }

    /// <summary>Deletes the row with obj's primary key; returns the rows deleted.</summary>
    public int Delete(object obj)
    {
      var map = TableMap.Get(obj.GetType());
      string sql = "DELETE FROM " + Quote(map.TableName) + " WHERE " + Quote(map.PrimaryKey.Name) + " = @p0";
      using (var command = CreateCommand(sql, map.PrimaryKey.Property.GetValue(obj)))
      {
        return command.ExecuteNonQuery();
      }
    }

    /// <summary>Runs sql (one or more statements); args fill the parameters @p0, @p1, ... in order.</summary>
    public int Execute(string sql, params object[] args)
    {
      using (var command = CreateCommand(sql, args))
      {
        return command.ExecuteNonQuery();
      }
    }

    public void BeginTransaction()
    {
      if (_transaction != null)
      {
        throw new InvalidOperationException("Cannot begin a transaction while already in a transaction.");
      }
      _transaction = _connection.BeginTransaction();
    }

    /// <summary>Commits the open transaction; does nothing when none is open.</summary>
    public void Commit()
    {
      if (_transaction == null)
      {
        return;
      }
      var transaction = _transaction;
      _transaction = null;
      transaction.Commit();
      transaction.Dispose();
    }

    /// <summary>Rolls the open transaction back; does nothing when none is open.</summary>
    public void Rollback()
    {
      if (_transaction == null)
      {
        return;
      }
      var transaction = _transaction;
      _transaction = null;
      transaction.Rollback();
      transaction.Dispose();
    }

    /// <summary>Closes the file; an open transaction is rolled back.</summary>
    public void Close()
    {
      if (_transaction != null)
      {
        _transaction.Dispose();
        _transaction = null;
      }
      _connection.Dispose();
    }

    private SqliteCommand CreateCommand(string sql, params object[] args)
    {
      var command = _connection.CreateCommand();
      command.CommandText = sql;
      command.Transaction = _transaction;
      for (int i = 0; i < args.Length; i++)
      {
        command.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
      }
      return command;
    }

    private static object ReadValue(SqliteDataReader reader, int i, Type type)
    {
      if (type == typeof(int)) return reader.GetInt32(i);
      if (type == typeof(long)) return reader.GetInt64(i);
      if (type == typeof(float)) return reader.GetFloat(i);
      if (type == typeof(bool)) return reader.GetBoolean(i);
      if (type == typeof(DateTime)) return reader.GetDateTime(i);
      if (type == typeof(string)) return reader.GetString(i);
      throw new NotSupportedException("Column type " + type);
    }

    private static string Quote(string identifier)
    {
      return "[" + identifier + "]"; // SQLite reads an unknown "name" as a string; [name] fails
    }

    /// <summary>The columns of one mapped class, found once per type.</summary>
    private class TableMap
    {
      private static readonly ConcurrentDictionary<Type, TableMap> _maps = new ConcurrentDictionary<Type, TableMap>();

      public string TableName;
      public List<ColumnMap> Columns;
      public ColumnMap PrimaryKey;

      public static TableMap Get(Type type)
      {
        return _maps.GetOrAdd(type, t => new TableMap(t));
      }

      private TableMap(Type type)
      {
        var table = type.GetCustomAttribute<TableAttribute>();
        TableName = table != null ? table.Name : type.Name;
        Columns = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
          .Where(p => p.GetCustomAttribute<ColumnAttribute>() != null)
          .Select(p => new ColumnMap
          {
            Name = p.GetCustomAttribute<ColumnAttribute>().Name,
            Property = p,
            AutoIncrement = p.GetCustomAttribute<AutoIncrementAttribute>() != null,
            PrimaryKey = p.GetCustomAttribute<PrimaryKeyAttribute>() != null
          }).ToList();
        PrimaryKey = Columns.FirstOrDefault(c => c.PrimaryKey);
      }
    }

    private class ColumnMap
    {
      public string Name;
      public PropertyInfo Property;
      public bool AutoIncrement;
      public bool PrimaryKey;
    }
  }
}
