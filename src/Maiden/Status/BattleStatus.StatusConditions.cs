/*
 * Builds a battle condition set from data fetched through DataHandler and keeps one shared
 * instance in static state. That instance is reused across calls until a reload or a different
 * path is requested.
 */
using System.Collections.Generic;

using Maiden.Condition;

namespace Maiden.Status
{
	public partial class BattleStatus
	{
		///
		/// <summary>
		/// バトルステータス用条件集合体
		/// </summary>
		///
		public class BattleStatusConditions : StatusConditions
		{
			///
			/// <summary>
			/// デフォルトの（唯一の）インスタンス
			/// </summary>
			///
			public static BattleStatusConditions current { get; set; }
			///
			/// <summary>
			/// 読み込んだファイルのパス
			/// </summary>
			///
			public static string current_path { get; private set; }

			///
			/// <summary>
			/// 初期化
			/// </summary>
			///
			public BattleStatusConditions(List<StatusCondition> conditions) : base(conditions) {

			}
			///
			/// <summary>
			/// 初期化
			/// </summary>
			///
			public BattleStatusConditions(List<object> conditions) : base(conditions) {

			}
			///
			/// <summary>
			/// 初期化
			/// </summary>
			///
			public BattleStatusConditions(object conditions) : base(conditions) {

			}
			///
			/// <summary>
			/// デフォルトの条件集合体を読み込む
			/// </summary>
			///
			public static BattleStatusConditions LoadDefault(string path, bool reload=false) {
				// A new load happens when nothing is cached, when reload is true, or when path
				// differs from the last loaded one; otherwise the cached instance is returned as
				// is.
				if(current == null || reload || current_path != path) {
					current = new BattleStatusConditions(DataHandler.GetToObject(path));
					current_path = path;
				}
				return current;
			}
			///
			/// <summary>
			/// デフォルトの条件集合体を読み込む
			/// </summary>
			///
			public static BattleStatusConditions LoadDefault(bool reload=false) {
				// This form always uses conditions.json, so alternating it with calls for another
				// path reloads on every switch.
				return LoadDefault("conditions.json", reload);
			}
		}
	}
}
