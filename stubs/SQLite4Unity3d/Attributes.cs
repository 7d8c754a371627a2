// Stand-in for the SQLite4Unity3d library: the mapping attributes the DB classes carry.
using System;

namespace SQLite4Unity3d
{
  /// <summary>Names the table a class is stored in.</summary>
  [AttributeUsage(AttributeTargets.Class)]
  public class TableAttribute : Attribute
  {
    public string Name { get; private set; }

    public TableAttribute(string name)
    {
      Name = name;
    }
  }

  /// <summary>Names the column a property is stored in.</summary>
  [AttributeUsage(AttributeTargets.Property)]
  public class ColumnAttribute : Attribute
  {
    public string Name { get; private set; }

    public ColumnAttribute(string name)
    {
      Name = name;
    }
  }

  /// <summary>Marks the key that Update and Delete go by.</summary>
  [AttributeUsage(AttributeTargets.Property)]
  public class PrimaryKeyAttribute : Attribute
  {
  }

  /// <summary>Marks a key the database assigns: Insert leaves it out and reads it back.</summary>
  [AttributeUsage(AttributeTargets.Property)]
  public class AutoIncrementAttribute : Attribute
  {
  }

  /// <summary>Marks an indexed column; the schema comes from the database script.</summary>
  [AttributeUsage(AttributeTargets.Property)]
  public class IndexedAttribute : Attribute
  {
  }
}
