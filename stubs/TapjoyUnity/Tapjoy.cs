// Stand-in for the Tapjoy SDK (namespace TapjoyUnity): the game imports the namespace but calls nothing in it.
namespace TapjoyUnity
{
  public static class Tapjoy
  {
  }
}
