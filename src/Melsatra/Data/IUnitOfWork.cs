namespace Melsatra.Data
{
  /// <summary>
  /// Collects the saved rows and writes them in one go.
  /// </summary>
  public interface IUnitOfWork
  {
    void Commit();
  }
}
