/*
 * Tracks which skill the owner is running and relays that skill's lifecycle events. The current
 * skill name is kept in the shared status store under "skill_name", so setting the current
 * executer writes that key and the store's change hook raises OnSkillNameChange. RunSkill builds
 * an executer from the skill, subscribes to its events and starts it. Running makes an executer
 * current and tracked, abort or the end of the run clears the current slot, and completion drops
 * it from the tracked set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Maiden.Status.SpecificStatus
{
  public class SkillStatus : IDisposable
  {
    private bool disposed = false;
    protected BattleStatus status;

    public Maiden.Skill.Skills skills { get; private set; }

    private Maiden.Skill.SkillExecuter _executer;
    /// <summary>
    /// Setting the executer also writes its skill's name into the status (null when cleared), which
    /// raises OnSkillNameChange only if the stored name actually differs.
    /// </summary>
    public Maiden.Skill.SkillExecuter executer
    {
      get { return _executer; }
      set
      {
        _executer = value;
        if (_executer == null) this.skill_name = null;
        else this.skill_name = _executer.skill.name;
      }
    }

    /// <summary>
    /// Executers that have started and not yet reported completion; an executer leaves the current
    /// slot on abort but stays here until it completes, and Dispose disposes whatever remains.
    /// </summary>
    HashSet<Maiden.Skill.SkillExecuter> executers = new HashSet<Skill.SkillExecuter>();

    /* Event */
    public delegate void SkillNameChangeEvent(string value);
    /// <summary>
    /// Each event starts with a no-op handler, so it can be raised with no subscribers and no null
    /// check.
    /// </summary>
    public event SkillNameChangeEvent OnSkillNameChange = (value) => { };

    public event Maiden.Skill.SkillExecuter.SkillRunEvent OnSkillRun = (Maiden.Skill.SkillExecuter skill_executer) => { };
    public event Maiden.Skill.SkillExecuter.SkillAbortEvent OnSkillAbort = (Maiden.Skill.SkillExecuter skill_executer) => { };
    public event Maiden.Skill.SkillExecuter.AllSkillEffectsRunOrAbortEvent OnAllSkillEffectsRunOrAbort = (Maiden.Skill.SkillExecuter skill_executer) => { };
    public event Maiden.Skill.SkillExecuter.AllSkillEffectsCompletedEvent OnAllSkillEffectsCompleted = (Maiden.Skill.SkillExecuter skill_executer) => { };
    public event Maiden.Skill.SkillEffectExecuter.SkillEffectRunEvent OnSkillEffectRun = (Maiden.Skill.SkillEffectExecuter skill_effect_executer) => { };
    public event Maiden.Skill.SkillEffectExecuter.SkillEffectAbortEvent OnSkillEffectAbort = (Maiden.Skill.SkillEffectExecuter skill_effect_executer) => { };
    public event Maiden.Skill.SkillEffectExecuter.SkillEffectDoEvent OnSkillEffectDo = (Maiden.Skill.SkillEffectExecuter skill_effect_executer) => { };
    public event Maiden.Skill.SkillEffectExecuter.SkillEffectDoneEvent OnSkillEffectDone = (Maiden.Skill.SkillEffectExecuter skill_effect_executer) => { };

    /* Constructor */
    public SkillStatus(BattleStatus status, Maiden.Skill.Skills skills, Dictionary<string, object> initial_status = null)
    {
      if (status == null) throw new ArgumentNullException("status");
      if (skills == null) throw new ArgumentNullException("skills");

      this.status = status;
      this.skills = skills;

      // Initial values are written before SetOnChanges attaches the skill_name hook, so seeding
      // the store raises no OnSkillNameChange.
      if (initial_status != null) this.SetInitialStatus(initial_status);
      this.SetOwnInitialStatus();
      this.SetOnChanges();
      this.SetChangeOperations();
    }

    /* Set Method */
    private void SetInitialStatus(Dictionary<string, object> initial_status)
    {
      foreach(var pair in initial_status)
      {
        status[pair.Key] = pair.Value;
      }
    }
    private void SetOwnInitialStatus()
    {
    }
    private void SetOnChanges()
    {
      // The handler ignores the passed value and rereads skill_name through value<string>, so a
      // null name reaches subscribers as an empty string.
      status.SetOnChange(
        "skill_name",
        (value) => OnSkillNameChange(this.skill_name)
      );
    }
    private void SetChangeOperations()
    {
    }

    /* Get,Set Method */
    public string skill_name
    {
      get
      {
        return status.value<string>("skill_name");
      }
      private set
      {
        status["skill_name"] = value;
      }
    }

    /* Method */
    public virtual void RunSkill(Maiden.Skill.Skill skill, object flag = null)
    {
      var new_executer = skill.GetExecuter(status, flag);

      // Handlers are attached before Run so that events raised while Run executes are caught.
      new_executer.OnSkillRun +=
        (Maiden.Skill.SkillExecuter skill_executer) =>
        {
          // A newly run executer takes the current slot; an earlier one loses the slot but stays
          // tracked.
          this.executer = skill_executer;
          this.executers.Add(skill_executer);
          OnSkillRun(skill_executer);
        };

      new_executer.OnSkillAbort +=
        (Maiden.Skill.SkillExecuter skill_executer) =>
        {
          // Subscribers are notified while the ending executer is still current, and only then is
          // the slot cleared.
          OnSkillAbort(skill_executer);
          this.executer = null;
        };

      new_executer.OnAllSkillEffectsRunOrAbort +=
        (Maiden.Skill.SkillExecuter skill_executer) =>
        {
          OnAllSkillEffectsRunOrAbort(skill_executer);
          this.executer = null;
        };

      new_executer.OnAllSkillEffectsCompleted +=
        (Maiden.Skill.SkillExecuter skill_executer) =>
        {
          OnAllSkillEffectsCompleted(skill_executer);
          this.executers.Remove(skill_executer);
        };

      // Inside the class the event name is its delegate, so this adds the subscribers present
      // right now; handlers added to OnSkillEffectRun later miss this executer's events, unlike
      // the lambda-wrapped events, which read the field when fired.
      new_executer.OnSkillEffectRun += OnSkillEffectRun;

      new_executer.OnSkillEffectAbort += OnSkillEffectAbort;

      new_executer.OnSkillEffectDo +=
        (Maiden.Skill.SkillEffectExecuter skill_effect_executer) =>
        {
          OnSkillEffectDo(skill_effect_executer);
        };

      new_executer.OnSkillEffectDone +=
        (Maiden.Skill.SkillEffectExecuter skill_effect_executer) =>
        {
          OnSkillEffectDone(skill_effect_executer);
        };

      new_executer.Run();
    }

    /// <summary>
    /// Only the current executer is aborted; others still tracked keep going.
    /// </summary>
    public void AbortCurrentSkill()
    {
      if (executer != null)
      {
        executer.Abort();
      }
    }

    public void Dispose()
    {
      if (this.disposed)
      {
        return;
      }

      // Iterates a copy because disposing an executer may raise events whose handlers remove
      // entries from this set.
      foreach (var executer in executers.ToList())
      {
        executer.Dispose();
      }
      executers.Clear();

      this.disposed = true;
      GC.SuppressFinalize(this);
    }
  }
}
