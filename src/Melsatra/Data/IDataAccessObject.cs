namespace Melsatra.Data
{
  /// <summary>
  /// Marks a class mapped to a table; Create, Save and Remove come as extension methods.
  /// </summary>
  public interface IDataAccessObject
  {
  }
}
