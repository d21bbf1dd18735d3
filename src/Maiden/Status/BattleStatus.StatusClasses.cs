/*
 * Interfaces for child statuses whose stats are read by string key as ints (the second also allows
 * writes); BattleStatus.child returns the writable form.
 */
namespace Maiden.Status
{

	public partial class BattleStatus
	{
		///
		/// <summary>
		/// キーから数値を参照できる子要素のステータス
		/// </summary>
		///
		public interface ValueAccessibleChildStatus
		{
			int this[string key] { get; }
		}

		///
		/// <summary>
		/// キーから数値を参照、変更できる子要素のステータス
		/// </summary>
		///
		public interface ValueChangableChildStatus : ValueAccessibleChildStatus
		{
			new int this[string key] { get; set; }
		}
	}
}
