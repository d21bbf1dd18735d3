/*
 * Reads and writes text data through named roots: each root name maps to a base path and a
 * RootType, and a null root name means default_root_name. Get reads from the filesystem or, for
 * Resources roots, through Unity's Resources.Load, while Put always writes to the filesystem. JSON
 * conversion goes through MiniJSON, and ObjectToQuery builds URL query strings. RemoteProgress
 * holds a current and a total length.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System;
using MiniJSON;
using System.Linq;

namespace Maiden {
    public static class DataHandler { // データ取得
        public enum RootType {
            File,
            Resources
        }

        private static Dictionary<string, string> _roots = new Dictionary<string, string>();
        public static Dictionary<string, string> roots { // root名 -> root
            get {
                return _roots;
            }
        }
        public static string default_root_name { // デフォルトで使用するroot名
            get;
            set;
        }

        private static Dictionary<string, RootType> _root_types = new Dictionary<string, RootType>();
        public static Dictionary<string, RootType> root_types { // root名 -> root種別
            get {
                return _root_types;
            }
        }

        public static string remote_source { // リモートURL
            get;
            set;
        }

        /// <summary>
        /// Throws KeyNotFoundException when the root name is not in roots; e.g. root "/save" and
        /// path "a/b.json" give "/save/a/b.json".
        /// </summary>
        public static string RealPath(string path, string root_name = null) { // フルパスを取得
            return Path.Combine(roots[root_name ?? default_root_name], path);
        }

        public static RootType RootNameType(string root_name = null) { // root種別
            root_name = root_name ?? default_root_name;

            // Root names without a registered type fall back to File; a null name with a null
            // default throws ArgumentNullException from the dictionary.
            if (root_types.ContainsKey(root_name)) {
                return root_types[root_name];
            }

            return RootType.File;
        }

        public static object DataToObject(string data) { // データをオブジェクトへ変換する
            return Json.Deserialize(data);
        }

        public static string ObjectToData(object obj) { // オブジェクトをデータへ変換する
            return Json.Serialize(obj);
        }

        public static string ObjectToQuery(Dictionary<string, object> obj) { // オブジェクトをクエリへ変換する
            if (obj == null) {
                return string.Empty;
            }

            // Keys are inserted unescaped, and values are escaped after Convert.ToString; e.g. {a:
            // 1, b: "x y"} gives "a=1&b=x%20y". DefaultIfEmpty keeps Aggregate from throwing on an
            // empty dictionary, which yields an empty string.
            return obj.Select((pair) => string.Format("{0}={1}", pair.Key, Uri.EscapeDataString(Convert.ToString(pair.Value)))).DefaultIfEmpty(string.Empty).Aggregate((a, b) => a + "&" + b);
        }

        public static string Get(string path, string root_name = null) { // データを取得する
            RootType root_type = RootNameType(root_name);
            string real_path = RealPath(path, root_name);

            switch (root_type) {
            case RootType.File:
                return File.ReadAllText(real_path);
            case RootType.Resources:
            default:
                // Resources.Load takes paths without an extension, so "dir/file.json" becomes
                // "dir/file".
                var dir_path = Path.GetDirectoryName(real_path);
                var file_name = Path.GetFileNameWithoutExtension(real_path);
                var resources_path = Path.Combine(dir_path, file_name);

                var resource = Resources.Load(resources_path);
                if (resource == null) {
                    throw new InvalidOperationException("resource [" + resources_path + "] is null");
                }

                return (resource as TextAsset).text;
            }
        }

        public static object GetToObject(string path, string root_name = null) { // データを取得して、オブジェクトへ変換する
            return DataToObject(Get(path, root_name));
        }

        /// <summary>
        /// Writes to the real path even when the root's type is Resources.
        /// </summary>
        public static void Put(string path, string data, string root_name = null) { // データを保存する
            File.WriteAllText(RealPath(path, root_name), data);
        }

        public static void PutFromObject(string path, object data, string root_name = null) { // オブジェクトをデータへ変換して、データを保存する
            Put(path, ObjectToData(data), root_name);
        }

        public class RemoteProgress {
            public RemoteProgress(int CurrentLength, int TotalLength) {
                this.CurrentLength = CurrentLength;
                this.TotalLength = TotalLength;
            }

            public int CurrentLength {
                get;
                private set;
            }

            public int TotalLength {
                get;
                private set;
            }

            public double Ratio { // 百分率
                get {
                    // A fraction rather than a percentage: 50 of 200 gives 0.25, and a zero total
                    // gives NaN or infinity.
                    return (double)(this.CurrentLength) / this.TotalLength;
                }
            }
        }
    }
}
