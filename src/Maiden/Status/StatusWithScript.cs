using Maiden.Status.SpecificStatus;

namespace Maiden.Status
{
  /// <summary>
  /// A status that drives a talk script; script commands reach it through this.
  /// </summary>
  public interface StatusWithScript
  {
    ScriptStatus script { get; }
  }
}
