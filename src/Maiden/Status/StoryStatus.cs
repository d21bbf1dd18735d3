/*
 * Keeps story state and turns changes of its "bgm_id" entry into OnBGMIDChange events carrying the
 * new id. The constructor registers that listener, while Setup runs the change operations and then
 * triggers the listeners, so subscribers added before Setup receive the current value.
 */
using System.Linq;
using System.Collections.Generic;
using System;
using MoonSharp.Interpreter;
using Maiden.Condition;
using Maiden.Status.SpecificStatus;

namespace Maiden.Status
{
  public class StoryStatus : StatusWithRandomAndCondition, StatusWithScript
  {

    public delegate void BGMIDChangeEvent(string bgm_id);
    /// <summary>
    /// Empty default lets the bgm_id listener raise the event with no subscribers.
    /// </summary>
    private BGMIDChangeEvent _OnBGMIDChange = delegate {};

    public event BGMIDChangeEvent OnBGMIDChange
    {
      add
      {
        _OnBGMIDChange += value;
      }
      remove
      {
        _OnBGMIDChange -= value;
      }
    }

    public ScriptStatus script { get; set; }

    public StoryStatus(
      Dictionary<string, object> initial_status = null,
      StatusConditions conditions = null,
      System.Random random = null
    ) : base(initial_status, conditions, random)
    {
      SetInitialStatus();
      SetOnChanges();
      SaveInitials();
    }

    public void Setup()
    {
      SetChangeOperations();
      TriggerOnChange();
    }

    void SetInitialStatus()
    {
    }

    void SetOnChanges()
    {
      SetOnChange("bgm_id", (value) =>
      {
        // Reads the id back through the property, as a string, instead of using the callback
        // argument.
        _OnBGMIDChange(bgm_id);
      });
    }

    void SaveInitials()
    {
    }

    void SetChangeOperations()
    {
    }

    public string bgm_id {
      get {
        return value<string>("bgm_id");
      }
      private set {
        // Writes go through the indexer.
        this["bgm_id"] = value;
      }
    }

    public override Dictionary<string, object> Raw(IEnumerable<string> keys = null)
    {
      // Stored keys are matched as given, with no prefix added; null keys export every entry, each
      // turned into its raw form.
      return values
        .Where(pair => keys == null || keys.Contains(pair.Key))
        .ToDictionary(
          pair => pair.Key,
          pair => pair.Value.Raw()
        );
    }

    public override void Dispose()
    {
      // The script is disposed before the base status.
      script.Dispose();
      base.Dispose();
    }
  }
}
