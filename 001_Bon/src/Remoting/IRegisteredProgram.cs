using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Bon.Remoting
{
	/// <summary>
	/// 録画予約されている番組情報。
	/// </summary>
	[Guid("AFEF561F-E43F-4d50-A651-E309A6EC8229")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[ComVisible(true)]
	public interface IRegisteredProgram
	{
		/// <summary>
		/// 録画 ID を取得します。
		/// </summary>
		Guid RegisteredID {
			get;
		}

		/// <summary>
		/// 番組が登録された時刻を取得します。
		/// </summary>
		DateTime RegisteredTime {
			get;
		}

		/// <summary>
		/// 番組情報を記録したストレージを識別する ID を取得します。
		/// </summary>
		string StorageID {
			get;
		}

		/// <summary>
		/// 番組を記録するファイル名を取得します。
		/// </summary>
		string FileName {
			// Characters that cannot appear in a file name, and braces, are already replaced with
			// '_'.
			get;
		}

		/// <summary>
		/// 番組録画が異常で中止された場合、理由となった例外を取得します。正常処理時は null。
		/// </summary>
		Exception AbortedException {
			get;
		}

		/// <summary>
		/// ストリームを取得するチューナーの URL を取得します。
		/// </summary>
		IUrl TunerStreamUrl {
			get;
		}

		/// <summary>
		/// 番組が配置されているチューニング空間を取得します。
		/// </summary>
		int TuningSpace {
			get;
		}

		/// <summary>
		/// 番組が配置されているチャンネルを取得します。
		/// </summary>
		int Channel {
			get;
		}

		/// <summary>
		/// チャンネルから抽出する SI サービスの ID を取得します。
		/// </summary>
		[ReadOnly(true)]
		int ServiceID {
			// Read-only in property grids too; the ID is fixed when the reservation is made.
			get;
		}

		/// <summary>
		/// 番組情報の抽出を行い開始する SI サービスのイベント ID を取得します。
		/// 値が -1 の場合、トランスポート ストリームの最初の (一巡してくるまで一番初めに受信した) イベント ID を使用します。
		/// </summary>
		int ProgramID {
			get;
		}

		/// <summary>
		/// 番組抽出を実行する時間帯を UTC で取得または設定します。
		/// </summary>
		DateTime StartTime {
			// StartTime and EndTime are the only settable members, so a reservation's time window
			// can be moved after it is registered.
			get;
			set;
		}

		/// <summary>
		/// 番組抽出を終了する時間帯を UTC で取得または設定します。
		/// </summary>
		DateTime EndTime {
			get;
			set;
		}
	}
}
