/*
 * Provides the key-value status store that game objects share, with variants and helpers.
 * StatusBase keeps each key in a StatusValue, which raises its own change event only when the
 * value really differs, and the store forwards that event to its OnChange with the key attached.
 * Typed reads convert the stored object to the requested type, while Raw and StatusSnapshot
 * flatten Rawable values into plain data. The executer properties hand a copy of the values and a
 * function table to a script Executer.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Maiden.Status
{
  public class StatusWithRandomAndCondition : StatusWithRandom, StatusWithCondition
  {
    public Maiden.Condition.StatusConditions conditions { get; private set; }

    public StatusWithRandomAndCondition(
      Dictionary<string, object> initial_status = null,
      Maiden.Condition.StatusConditions conditions = null,
      System.Random random = null
    ) : base(initial_status, random)
    {
      this.conditions = conditions ?? new Condition.StatusConditions(new List<object>());
    }

    /* Method */
    public Maiden.Condition.StatusCondition ActiveCondition(IEnumerable<string> use_only = null)
    {
      return conditions.UseOnly(use_only).Active(this);
    }

    public List<Maiden.Condition.StatusCondition> ActiveConditions(IEnumerable<string> use_only = null)
    {
      return conditions.UseOnly(use_only).Actives(this);
    }
  }

  public class StatusWithRandom : StatusBase
  {
    public Random random { get; private set; }
    public StatusWithRandom(
      Dictionary<string, object> initial_status = null,
      Random random = null
    ) : base(initial_status)
    {
      SetRandom(random);
    }

    /* Set Method */
    private void SetRandom(Random random = null)
    {
      if (random == null) this.random = new Random();
      else this.random = random;
    }
  }

  public class StatusSnapshot : Dictionary<string, object>
  {
    public StatusSnapshot(Dictionary<string, object> snapshot) : base(snapshot)
    {}

    /// <summary>
    /// Each value passes through Raw, so Rawable entries are flattened to plain data in the
    /// snapshot.
    /// </summary>
    public StatusSnapshot(Dictionary<string, StatusValue> values) : this(
      values.ToDictionary(
        pair => pair.Key,
        pair => pair.Value.Raw()
      )
    )
    {}

    public StatusSnapshot(StatusBase status) : this(status.values)
    {}

    public override String ToString()
    {
      // One "key: value" line per entry with null shown as empty, so {hp: 10, name: null} prints
      // "hp: 10\nname: \n".
      return String.Join(
        String.Empty,
        this.Select(
          elem => String.Format(
            "{0}: {1}\n",
            elem.Key,
            elem.Value == null ? String.Empty : elem.Value.ToString()
          )
        ).ToArray()
      );
    }
  }

  public class StatusBase : IDisposable
  {
    private const object default_value = null;

    private bool disposed = false;

    public delegate void ChangeEvent(string key, object value);

    public Dictionary<string, StatusValue> values = new Dictionary<string, StatusValue>();

    public StatusBase(Dictionary<string, object> initial_status = null)
    {
      if (initial_status != null) SetStatus(initial_status);
    }

    public event ChangeEvent OnChange = (a, _) => {};

    /* Set Method */
    public void SetStatus(Dictionary<string, object> status)
    {
      if (status == null) return;

      foreach (var pair in status)
      {
        this[pair.Key] = pair.Value;
      }
    }

    public object this[string key]
    {
      get
      {
        if (values.ContainsKey(key)) return values[key].value;
        return null;
      }
      set
      {
        // The first write creates the StatusValue before the forwarding handler is attached, so
        // creating a key never raises OnChange; later writes raise only on a real change.
        if (!values.ContainsKey(key))
        {
          values[key] = new StatusValue(value);
          values[key].OnChange += (v) => OnChange(key, v);
        }
        else
        {
          values[key].value = value;
        }
      }
    }

    /// <summary>
    /// Acts as both getter and setter: a null argument only reads, so null can't be stored through
    /// this method.
    /// </summary>
    public object value(string key, object value)
    {
      if (value != null) this[key] = value;
      return this[key];
    }

    public T value<T>(string key)
    {
      var v = this[key];

      // Numeric, bool, char and string targets go through Convert, so a stored 3.7 read as Int32
      // gives 4, a stored "12" gives 12, and null reads as 0, false or an empty string.
      if (typeof(T) == typeof(bool)) return (T)(object)(System.Convert.ToBoolean(v));
      if (typeof(T) == typeof(byte)) return (T)(object)(System.Convert.ToByte(v));
      if (typeof(T) == typeof(SByte)) return (T)(object)(System.Convert.ToSByte(v));
      if (typeof(T) == typeof(Int16)) return (T)(object)(System.Convert.ToInt16(v));
      if (typeof(T) == typeof(UInt16)) return (T)(object)(System.Convert.ToUInt16(v));
      if (typeof(T) == typeof(Int32)) return (T)(object)(System.Convert.ToInt32(v));
      if (typeof(T) == typeof(UInt32)) return (T)(object)(System.Convert.ToUInt32(v));
      if (typeof(T) == typeof(Int64)) return (T)(object)(System.Convert.ToInt64(v));
      if (typeof(T) == typeof(UInt64)) return (T)(object)(System.Convert.ToUInt64(v));
      if (typeof(T) == typeof(Decimal)) return (T)(object)(System.Convert.ToDecimal(v));
      if (typeof(T) == typeof(Single)) return (T)(object)(System.Convert.ToSingle(v));
      if (typeof(T) == typeof(Double)) return (T)(object)(System.Convert.ToDouble(v));
      if (typeof(T) == typeof(String)) return (T)(object)(System.Convert.ToString(v));
      if (typeof(T) == typeof(Char)) return (T)(object)(System.Convert.ToChar(v));

      if (v is T) return (T)v;
      else if (v == null) return default(T);
      if (typeof(T).IsEnum)
      {
        // Enums accept a member name as a string, or a number mapped to the member with that
        // value.
        return v is String ? (T)Enum.Parse(typeof(T), (String)v) : (T)Enum.ToObject(typeof(T), System.Convert.ToInt32(v));
      }

      // Any other type is built by a constructor of T taking the stored value; Activator throws if
      // T has none.
      return (T)Activator.CreateInstance(typeof(T), v);
    }

    /* Method */
    public virtual Dictionary<string, object> Raw(IEnumerable<string> keys = null)
    {
      // A null key list returns every key; listed keys that are not in the store are simply absent
      // from the result.
      return values.Where(
        pair => keys == null || keys.Contains(pair.Key)
      ).ToDictionary(
        pair => pair.Key,
        pair => pair.Value.Raw()
      );
    }

    public StatusSnapshot Snapshot()
    {
      return new StatusSnapshot(this);
    }

    public void SetOnChange(string key, StatusValue.ChangeEvent callback)
    {
      // Missing keys are created with null, so handlers can be attached before the first write;
      // creating the key raises no event.
      if (!values.ContainsKey(key)) this[key] = default_value;
      values[key].OnChange += callback;
    }
    public void RemoveOnChange(string key, StatusValue.ChangeEvent callback)
    {
      if (!values.ContainsKey(key)) this[key] = default_value;
      values[key].OnChange -= callback;
    }
    /// <summary>
    /// Clearing drops every handler on the key, including ones other objects attached through
    /// SetOnChange.
    /// </summary>
    public void RemoveAllOnChange(string key)
    {
      if (!values.ContainsKey(key)) this[key] = default_value;
      values[key].RemoveAllOnChange();
      // The store's own forwarding to OnChange stays.
      values[key].OnChange += (v) => OnChange(key, v);
    }
    public void RemoveAllOnChanges()
    {
      // Every key already exists, so RemoveAllOnChange adds none and the dictionary isn't modified
      // during the loop.
      foreach (var pair in values)
      {
        RemoveAllOnChange(pair.Key);
      }
    }
    public void TriggerOnChange(IEnumerable<string> keys = null)
    {
      if (keys == null)
      {
        // Keys are copied first because handlers may write new keys to the store while they run.
        foreach (var key in values.Keys.ToList())
        {
          values[key].TriggerOnChange();
        }
      }
      else
      {
        foreach (var key in values.Keys.Where((key) => keys.Contains(key)).ToList())
        {
          values[key].TriggerOnChange();
        }
      }
    }

    private Executer _stable_executer;
    /// <summary>
    /// Each read builds a new executer and discards the cached stable executer, so the next
    /// stable_executer read copies the current values afresh.
    /// </summary>
    public Executer executer
    {
      get
      {
        this.stable_executer = null;
        var executer = new Executer(false);

        var executer_functions = new ExecuterFunctions(this);
        executer.OnBeforeExec += (Executer _executer) => OnBeforeExec(_executer, executer_functions);
        executer.OnAfterExec += (Executer _executer) => OnAfterExec(_executer, executer_functions);

        return executer;
      }
    }

    /// <summary>
    /// Built once and cached, so it sees values only as they were at creation until the cache is
    /// dropped; after a run only AfterExec is called and nothing is written back.
    /// </summary>
    public Executer stable_executer
    {
      get
      {
        if (_stable_executer == null)
        {
          var executer_functions = new ExecuterFunctions(this);
          _stable_executer = new Executer(true);
          OnBeforeExec(_stable_executer, executer_functions);
          _stable_executer.OnAfterExec += (Executer _executer) => executer_functions.AfterExec();
        }
        return _stable_executer;
      }
      private set
      {
        if (_stable_executer != null) _stable_executer.Dispose();
        _stable_executer = value;
      }
    }

    private void OnBeforeExec(Executer executer, ExecuterFunctions executer_functions)
    {
      // The script gets a new dictionary of the current values, not Raw output, so its edits reach
      // the store only through OnAfterExec.
      executer["status"] = values.ToDictionary(
        (pair) => pair.Key,
        (pair) => pair.Value.value
      );

      executer["func"] = executer_functions.functions;
    }

    private void OnAfterExec(Executer executer, ExecuterFunctions executer_functions)
    {
      // Written back through the indexer, so changed keys raise OnChange and new keys are added;
      // keys the script removed stay in the store.
      foreach (var pair in (Dictionary<string, object>)executer["status"])
      {
        this[pair.Key] = pair.Value;
      }

      executer_functions.AfterExec();
    }

    public virtual void Dispose()
    {
      if (this.disposed)
      {
        return;
      }

      // Disposing each value detaches all its handlers; the store then drops its keys and its
      // cached executer, and a second call does nothing.
      foreach (var pair in values)
      {
        pair.Value.Dispose();
      }
      values.Clear();
      this.stable_executer = null;

      this.disposed = true;
      GC.SuppressFinalize(this);
    }

    public override String ToString()
    {
      return String.Join(
        String.Empty, values.Select(
          elem => String.Format(
            "{0}: {1}\n",
            elem.Key,
            elem.Value.ToString()
          )
        ).ToArray()
      );
    }
  }

  public class StatusValue : IDisposable
  {
    public delegate void ChangeEvent(object value);

    /// <summary>
    /// Mirrors the subscribers so RemoveAllOnChange can detach each one; a handler added twice is
    /// listed and removed twice.
    /// </summary>
    private List<ChangeEvent> OnChangeHandlers = new List<ChangeEvent>();
    private event ChangeEvent _OnChange = (_) => {};
    public event ChangeEvent OnChange
    {
      add
      {
        _OnChange += value;
        OnChangeHandlers.Add(value);
      }
      remove
      {
        _OnChange -= value;
        OnChangeHandlers.Remove(value);
      }
    }

    private object _value;
    public object value
    {
      get { return _value; }
      set
      {
        // Compared with object.Equals, so an int 5 over an int 5 is silent while a long 5 over an
        // int 5 raises; the new value is stored before handlers run.
        if (!object.Equals(_value, value)) _OnChange(_value = value);
        else _value = value;
      }
    }

    private bool disposed = false;

    public StatusValue(object value)
    {
      this.value = value;
    }

    /* Method */
    public void TriggerOnChange()
    {
      // Raises with the current value even when nothing changed, so subscribers can be brought up
      // to date.
      _OnChange(this.value);
    }
    public void RemoveAllOnChange()
    {
      foreach (var handler in OnChangeHandlers)
      {
        _OnChange -= handler;
      }
      OnChangeHandlers.Clear();
    }

    public object Raw()
    {
      if (value is Rawable) return ((Rawable)value).Raw();
      return value;
    }

    public override String ToString()
    {
      var v = Raw();
      return v == null ? String.Empty : v.ToString();
    }

    public void Dispose()
    {
      if (this.disposed) return;

      RemoveAllOnChange();

      this.disposed = true;
      GC.SuppressFinalize(this);
    }
  }

  public abstract class StatusCollection<T> : List<T> where T : StatusHandler
  {
    /// <summary>
    /// Each item is built through T's public constructor taking one object, which T must have.
    /// </summary>
    public StatusCollection(List<object> data) : base(
      data.Select((item) => ConstructItem(item))
    ) {}

    public StatusCollection(object data) : this((List<object>)data) {}

    private static T ConstructItem(object data)
    {
      return (T)(typeof(T)).GetConstructor(new Type[]{ typeof(object) }).Invoke(new object[]{ data });
    }

    public virtual object Raw()
    {
      return this.Select(item => item.Raw()).ToList();
    }

    public override String ToString()
    {
      // Each item's text is preceded by a "---" separator line.
      return String.Join(
        String.Empty,
        this.Select(
          elem => "---\n" + elem.ToString()
        ).ToArray()
      );
    }
  }
}
