/*
 * Wraps one MoonSharp Lua script instance whose globals persist across calls: the indexer reads
 * and writes globals, and each Exec runs a script string between the OnBeforeExec and OnAfterExec
 * events. Exec<T> returns the script's result as an array of zero or one element, and the
 * ExecFirst, OrDefault, Convert and ForceConvert variants build on it. ToType accepts double, int,
 * string and bool targets and throws for anything else. Each ForceTo helper catches conversion
 * failures and returns a default instead.
 */
using UnityEngine;
using MoonSharp.Interpreter;
using Maiden.Script;
using System.Linq;

namespace Maiden {
    public class Executer : System.IDisposable {
        public delegate void BeforeExecEvent(Executer executer);
        public delegate void AfterExecEvent(Executer executer);

        /// <summary>
        /// Initialised with empty handlers so raising them needs no null check.
        /// </summary>
        public event BeforeExecEvent OnBeforeExec = (a) => {};
        public event AfterExecEvent OnAfterExec = (a) => {};

        MoonSharp.Interpreter.Script lua;
        bool no_dispose;

        public Executer(bool no_dispose = false) {
            // Registering these types lets scripts use instances of them placed in globals; it
            // runs again on each construction.
            UserData.RegisterType<ScriptExecuterTalkSessionTimeScopeInterface>(InteropAccessMode.Default);
            UserData.RegisterType<ScriptEntryElementID>(InteropAccessMode.Default);
            UserData.RegisterType<ChoiceData>(InteropAccessMode.Default);

            this.lua = new MoonSharp.Interpreter.Script();
            this.no_dispose = no_dispose;
        }

        public object this[string key] {
            get {
                var result = this.lua.Globals[key];
                if (result is Table) {
                    // Lua tables come back as a Dictionary with keys converted to string; keys
                    // that convert to the same string, such as 1 and "1", make ToDictionary throw
                    // ArgumentException.
                    return ((Table)result).Pairs.ToDictionary((pair) => pair.Key.ToObject<string>(), (pair) => pair.Value.ToObject());
                } else {
                    return result;
                }
            }
            set {
                this.lua.Globals[key] = value;
            }
        }

        public T[] Exec<T>(string script) { // LUAのスクリプトを実行する
            this.OnBeforeExec(this);
            var result = this.lua.DoString(script);
            this.OnAfterExec(this);
            if (!this.no_dispose) {
                lua_disposed = true;
            }

            // A null result gives an empty array; otherwise the single value is converted with
            // MoonSharp's ToObject<T>.
            return result != null ? new T[]{result.ToObject<T>()} : new T[]{};
        }

        public object[] Exec(string script) {
            return Exec<object>(script);
        }

        public T ExecFirst<T>(string script) {
            var result = Exec<T>(script);
            // An empty result throws here rather than returning a default, unlike
            // ExecFirstOrDefault.
            if (result.Length == 0) {
                throw new System.InvalidOperationException("返値がありません");
            }
            return result.First();
        }

        public object ExecFirst(string script) {
            return ExecFirst<object>(script);
        }

        public T ExecFirstOrDefault<T>(string script, T default_value = default(T)) {
            var result = Exec<T>(script);
            return result.DefaultIfEmpty(default_value).First();
        }

        public object ExecFirstOrDefault(string script, object default_value = null) {
            return ExecFirstOrDefault<object>(script, default_value);
        }

        public T[] ExecConvert<T>(string script) { // LUAのスクリプトを実行し、指定した型へ変換する
            // Runs through Exec<object>, then converts each element with ToType, so an unsupported
            // target type throws only after the script has run.
            return Exec(script).Select<object, T>((result) => ToType<T>(result)).ToArray();
        }

        public T[] ExecForceConvert<T>(string script, T default_value = default(T)) { // LUAのスクリプトを実行し、失敗を問わず指定した型へ変換する
            return Exec(script).Select<object, T>((result) => ForceToType(result, default_value)).ToArray();
        }

        public T ExecFirstConvert<T>(string script) { // LUAのスクリプトを実行し、最初の要素を指定した型へ変換する
            return ToType<T>(ExecFirst(script));
        }

        public T ExecFirstForceConvert<T>(string script, T default_value = default(T)) { // LUAのスクリプトを実行し、失敗を問わず最初の要素を指定した型へ変換する
            return ForceToType(ExecFirst(script), default_value);
        }

        public T ExecFirstOrDefaultConvert<T>(string script, T default_value = default(T)) { // LUAのスクリプトを実行し、最初の要素が存在しなければ指定の値を、存在するならば指定した型へ変換する
            // The default is boxed and passed through ToType as well, so it must itself convert to
            // T.
            return ToType<T>(ExecFirstOrDefault(script, (object)default_value));
        }

        public T ExecFirstOrDefaultForceConvert<T>(string script, T default_value = default(T)) { // LUAのスクリプトを実行し、最初の要素が存在しなければ指定の値を、失敗を問わず存在するならば指定した型へ変換する
            return ForceToType(ExecFirstOrDefault(script, (object)default_value), default_value);
        }

        public static T ToType<T>(object value) { // 値を別の型に変換する
            if (typeof(T) == typeof(double)) {
                return (T)(object)ToDouble(value);
            } else if (typeof(T) == typeof(int)) {
                return (T)(object)ToInt(value);
            } else if (typeof(T) == typeof(string)) {
                return (T)(object)ToString(value);
            } else if (typeof(T) == typeof(bool)) {
                return (T)(object)ToBool(value);
            } else {
                throw new System.InvalidOperationException("double, int, string以外には対応していません");
            }
        }

        public static T ForceToType<T>(object value, T default_value = default(T)) { // 値を失敗を問わず別の型に変換する
            if (typeof(T) == typeof(double)) {
                // Casting default_value cannot fail here because each branch has already checked
                // typeof(T). A conversion failure is handled inside the ForceTo helper, but an
                // unsupported T still throws.
                return (T)(object)ForceToDouble(value, (double)(object)default_value);
            } else if (typeof(T) == typeof(int)) {
                return (T)(object)ForceToInt(value, (int)(object)default_value);
            } else if (typeof(T) == typeof(string)) {
                return (T)(object)ForceToString(value, (string)(object)default_value);
            } else if (typeof(T) == typeof(bool)) {
                return (T)(object)ForceToBool(value, (bool)(object)default_value);
            } else {
                throw new System.InvalidOperationException("double, int, string以外には対応していません");
            }
        }

        public static double ToDouble(object value) { // 値をdoubleへ変換する
            return System.Convert.ToDouble(value);
        }

        public static double ForceToDouble(object value, double default_value = 0) { // 値を失敗を問わずdoubleへ変換する
            // Catches any exception from the conversion, e.g. FormatException for "abc", and
            // returns the default.
            double result;
            try {
                result = Executer.ToDouble(value);
            } catch {
                result = default_value;
            }
            return result;
        }

        public static int ToInt(object value) { // 値をintへ変換する
            // Goes through double so strings like "3.7" are accepted; Convert.ToInt32 then rounds
            // ties to the nearest even integer, so 2.5 gives 2 and 3.5 gives 4.
            return System.Convert.ToInt32(System.Convert.ToDouble(value));
        }

        public static int ForceToInt(object value, int default_value = 0) { // 値を失敗を問わずintへ変換する
            int result;
            try {
                result = Executer.ToInt(value);
            } catch {
                result = default_value;
            }
            return result;
        }

        public static string ToString(object value) { // 値をstringへ変換する
            return System.Convert.ToString(value);
        }

        public static string ForceToString(object value, string default_value = null) { // 値を失敗を問わずstringへ変換する
            string result;
            try {
                result = Executer.ToString(value);
            } catch {
                result = default_value;
            }
            return result;
        }

        public static bool ToBool(object value) { // 値をboolへ変換する
            // Zero numbers are false; any type other than double, int, string or bool, including
            // null, throws.
            if (value is double) {
                return !((double)value == 0);
            } else if (value is int) {
                return !((int)value == 0);
            } else if (value is string) {
                // An empty string is false and a string parsing to zero such as "0" is false; a
                // non-numeric string such as "abc" falls back to 1 and is true.
                return !(((string)value).Length == 0 || Executer.ForceToDouble(value, 1) == 0);
            } else if (value is bool) {
                return (bool)value;
            } else {
                throw new System.InvalidOperationException("double, int, string, bool以外には対応していません");
            }
        }

        public static bool ForceToBool(object value, bool default_value = false) { // 値を失敗を問わずboolへ変換する
            bool result;
            try {
                result = Executer.ToBool(value);
            } catch {
                result = default_value;
            }
            return result;
        }

        bool disposed = false;
        bool lua_disposed = false;

        public virtual void Dispose() {
            // Repeated calls return early; only the flag and finalizer suppression happen here.
            if (disposed) {
                return;
            }

            disposed = true;
            System.GC.SuppressFinalize(this);
        }
    }
}
