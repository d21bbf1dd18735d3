namespace Maiden.Status
{
  /// <summary>
  /// Marks a status that runs skills; nothing is read through it.
  /// </summary>
  public interface StatusWithSkill
  {
  }
}
