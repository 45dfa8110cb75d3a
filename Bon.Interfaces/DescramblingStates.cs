using System;
using System.Runtime.InteropServices;

namespace Bon {
	/// <summary>
	/// 復号処理時の状態。
	/// </summary>
	[Serializable]
	[Guid("A0549704-E208-48b1-8EFE-093EB968A199")]
	[ComVisible(true)]
	public enum DescramblingStates : uint {

		/// <summary>
		/// エラーなし
		/// </summary>
		NoError = 0,

		/// <summary>
		/// カードがオープンしていない
		/// </summary>
		CardNotOpen = 1,

		/// <summary>
		/// カード伝送エラー
		/// </summary>
		CardTransmitError = 2,

		/// <summary>
		/// 未契約
		/// </summary>
		NotContracted = 3,

		/// <summary>
		/// 引数不正
		/// </summary>
		BadArgument = 4,
	}
}
