/*
 * Plain data holder pairing an integer id with a name.
 */
namespace GalsaNia.BW.Game.Core.Achievements
{
  public class Category
  {
    public int id;
    public string name;
  }
}
