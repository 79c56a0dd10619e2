/*
 * Holds one process-wide IApplication reference, null until it is assigned.
 */
namespace cynovik
{
  public static class globalApplicationMembers
  {
    public static IApplication thisApp = null;
  }
}
