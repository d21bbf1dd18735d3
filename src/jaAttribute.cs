/*
 * Lets enum fields carry a ja text through jaAttribute, which the ja extension method reads back.
 * ThrowIf throws a given exception when a predicate holds and otherwise returns the value.
 */
using UnityEngine;
using System;
using System.Linq;

[AttributeUsage (AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
public sealed class jaAttribute : Attribute {
    public jaAttribute(string ja) {
        this.ja = ja;
    }

    public string ja {
        get;
        private set;
    }
}

public static class EnumUtil {
    public static T ThrowIf<T>(this T value, Func<T, bool> predicate, Exception exception) {
        if (predicate(value)) {
            throw exception;
        }
        return value;
    }

    public static string ja(this Enum value) {
        // A member without the attribute gives null from FirstOrDefault, which ThrowIf turns into
        // an ArgumentException.
        return value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(jaAttribute), false).Cast<jaAttribute>().FirstOrDefault().ThrowIf((a) => a == null, new ArgumentException("属性が設定されていません。")).ja; // 直で呼び出しているので、 throw new ...でないとだめ。
    }
}
