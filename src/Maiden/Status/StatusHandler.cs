/*
 * Scopes a shared StatusBase under a key prefix: every read, write, listener call, raw export and
 * trigger prepends the prefix before passing the key to the wrapped status, so several handlers
 * can share one store without key clashes. Writes through the indexer also attach a per-key
 * forwarding callback that re-raises the stored value's changes on OnChange under the unprefixed
 * key. Disposal can either dispose the wrapped status or only mark this handler done.
 */
using System.Collections.Generic;
using System.Linq;

namespace Maiden.Status
{
  public class StatusHandler : System.IDisposable
  {
    public delegate void ChangeEvent(string key, object value);
    private bool disposed = false;

    /// <summary>
    /// Starts as an empty delegate so it can be invoked without a null check when nobody has
    /// subscribed.
    /// </summary>
    private ChangeEvent _OnChange = delegate {};
    public event ChangeEvent OnChange
    {
      add
      {
        _OnChange += value;
      }
      remove
      {
        _OnChange -= value;
      }
    }

    public StatusBase status { get; private set; }

    /// <summary>
    /// The one forwarding callback of each key set through this handler.
    /// </summary>
    private readonly Dictionary<string, StatusValue.ChangeEvent> forwards = new Dictionary<string, StatusValue.ChangeEvent>();

    public string prefix { get; private set; }

    public StatusHandler(StatusBase status, Dictionary<string, object> initial_status, string prefix = null)
    {
      // A null prefix becomes empty, so concatenation leaves keys unchanged and StartsWith matches
      // every stored key.
      this.prefix = (prefix == null)
        ? string.Empty
        : prefix;
      this.status = (status == null)
        ? new StatusBase()
        : status;
      SetStatus(initial_status);
    }

    /// <summary>
    /// The cast throws when given a non-null object that is not a Dictionary&lt;string, object&gt;;
    /// null passes through and SetStatus then ignores it.
    /// </summary>
    public StatusHandler(StatusBase status, object initial_status, string prefix = null)
      : this(status, (Dictionary<string,object>)initial_status, prefix) {}

    public StatusHandler(object initial_status, string prefix = null)
      : this(null, initial_status, prefix) {}

    public void SetStatus(Dictionary<string, object> status)
    {
      if(status == null) return;
      // Keys are stored prefixed, e.g. prefix "player." and key "hp" become "player.hp".
      this.status.SetStatus(
        status.ToDictionary(elem => prefix + elem.Key, elem => elem.Value)
      );
    }

    /// <summary>
    /// Given keys are prefixed one by one; with no keys, it returns every stored key starting with
    /// the prefix, already in prefixed form.
    /// </summary>
    protected virtual IEnumerable<string> ScopeKeys(IEnumerable<string> keys = null)
    {
      return (keys != null)
        ? keys.Select(key => prefix + key)
        : status.values.Keys.Where(key => key.StartsWith(prefix));
    }

    public object this[string key]
    {
      get
      {
        return status[prefix + key];
      }
      set
      {
        status[prefix + key] = value;
        // Each key keeps one forwarding callback: a repeated set attaches it again in place of
        // itself, and after the key's listeners are cleared it attaches it anew.
        if (!forwards.ContainsKey(key)) forwards[key] = v => {
          // Captures the unprefixed key, so OnChange subscribers see the name they used on this
          // handler.
          _OnChange(key, v);
        };
        RemoveOnChange(key, forwards[key]);
        SetOnChange(key, forwards[key]);
      }
    }

    public object value(string key, object value)
    {
      return status.value(prefix + key, value);
    }

    public T value<T>(string key)
    {
      return status.value<T>(prefix + key);
    }

    public virtual Dictionary<string, object> Raw(IEnumerable<string> keys = null)
    {
      return status.Raw(ScopeKeys(keys));
    }

    public StatusSnapshot Snapshot()
    {
      return new StatusSnapshot(Raw());
    }

    public void SetOnChange(string key, StatusValue.ChangeEvent callback)
    {
      status.SetOnChange(prefix + key, callback);
    }

    public void RemoveOnChange(string key, StatusValue.ChangeEvent callback)
    {
      status.RemoveOnChange(prefix + key, callback);
    }

    public void RemoveAllOnChange(string key)
    {
      status.RemoveAllOnChange(prefix + key);
    }

    public void RemoveAllOnChanges()
    {
      // Stored keys already carry the prefix, so they go straight to the status rather than
      // through RemoveAllOnChange, which would prefix them again.
      foreach(var pair in status.values.Where(pair => pair.Key.StartsWith(prefix)))
        status.RemoveAllOnChange(pair.Key);
    }

    public void TriggerOnChange(IEnumerable<string> keys = null)
    {
      status.TriggerOnChange(ScopeKeys(keys));
    }

    public virtual void Dispose()
    {
      Dispose(true);
    }

    /// <summary>
    /// Passing false marks this handler disposed but leaves the wrapped status alive for other
    /// users; a second call returns at once.
    /// </summary>
    public virtual void Dispose(bool dispose_status)
    {
      if(disposed) return;
      if(dispose_status) status.Dispose();
      disposed = true;
      System.GC.SuppressFinalize(this);
    }

    public override string ToString()
    {
      // Text comes from a snapshot of all keys under this prefix.
      return Snapshot().ToString();
    }
  }
}
