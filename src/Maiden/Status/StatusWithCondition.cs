namespace Maiden.Status
{
  /// <summary>
  /// A status that carries its own list of conditions, checked against the status itself.
  /// </summary>
  public interface StatusWithCondition
  {
    Maiden.Condition.StatusConditions conditions { get; }
  }
}
