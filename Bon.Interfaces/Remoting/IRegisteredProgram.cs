using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Bon.Remoting
{
	/// <summary>
	/// 録画予約されている番組情報。
	/// Restores the recording program information.
	/// </summary>
	[Guid("AFEF561F-E43F-4d50-A651-E309A6EC8229")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[ComVisible(true)]
	public interface IRegisteredProgram
	{
		/// <summary>
		/// 録画 ID を取得します。
		/// Gets a registored ID.
		/// </summary>
		[Category("General")]
		Guid RegisteredID {
			// Identifies the task in every IRemoteRecorder call that takes registeredID.
			[return: MarshalAs(UnmanagedType.Struct)]
			get;
		}

		/// <summary>
		/// 番組が登録された時刻を取得します。
		/// Gets a registered time.
		/// </summary>
		[Category("General")]
		DateTime RegisteredTime {
			// Returned with UnmanagedType.Struct.
			[return: MarshalAs(UnmanagedType.Struct)]
			get;
		}

		/// <summary>
		/// 番組情報を記録したストレージを識別する ID を取得します。
		/// Gets a storage ID.
		/// </summary>
		[Category("General")]
		string StorageID {
			// Must be one of IRemoteRecorder.StorageIDs.
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		/// <summary>
		/// 番組を記録するファイル名を取得します。
		/// Gets a file name to save.
		/// </summary>
		[Category("General")]
		string FileName {
			// Characters that cannot appear in a file name, and braces, are already replaced with
			// '_'.
			// Returned as a BSTR.
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		/// <summary>
		/// 番組録画が異常で中止された場合、理由となった例外を取得します。正常処理時は null。
		/// Gets an aborted exception, if an error has occurred.
		/// </summary>
		[Category("General")]
		Exception AbortedException {
			// An Exception is returned as an interface pointer. It is only set after a failure;
			// check RecordingStates.RecordingAborted.
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		/// <summary>
		/// ストリームを取得するチューナーの URL を取得します。
		/// Gets a URL for tuner stream service.
		/// </summary>
		[Category("Target Stream")]
		IUrl TunerStreamUrl {
			// Holds the stream URL the recorder connects to.
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		/// <summary>
		/// 番組が配置されているチューニング空間を取得します。
		/// Gets a tuning space number.
		/// </summary>
		[Category("Target Stream")]
		int TuningSpace {
			// Returned as an I4.
			[return: MarshalAs(UnmanagedType.I4)]
			get;
		}

		/// <summary>
		/// 番組が配置されているチャンネルを取得します。
		/// Gets a channel number.
		/// </summary>
		[Category("Target Stream")]
		int Channel {
			// Returned as an I4.
			[return: MarshalAs(UnmanagedType.I4)]
			get;
		}

		/// <summary>
		/// チャンネルから抽出する SI サービスの ID を取得します。
		/// Gets a service ID.
		/// </summary>
		[ReadOnly(true)]
		[Category("Target Stream")]
		int ServiceID {
			// Read-only in property grids too; the ID is fixed when the reservation is made.
			// Returned as an I4.
			[return: MarshalAs(UnmanagedType.I4)]
			get;
		}

		/// <summary>
		/// 番組情報の抽出を行い開始する SI サービスのイベント ID を取得します。
		/// 値が -1 の場合、トランスポート ストリームの最初の (一巡してくるまで一番初めに受信した) イベント ID を使用します。
		/// Gets a program ID.
		/// </summary>
		[Category("Target Stream")]
		int ProgramID {
			// Manual recordings are started without a programID argument.
			[return: MarshalAs(UnmanagedType.I4)]
			get;
		}

		/// <summary>
		/// 番組抽出を実行する時間帯を UTC で取得または設定します。
		/// Gets a start time.
		/// </summary>
		[Category("Recording Time")]
		DateTime StartTime {
			// StartTime and EndTime are the only settable members, so a reservation's time window
			// can be moved after it is registered.
			// Returned with UnmanagedType.Struct.
			[return: MarshalAs(UnmanagedType.Struct)]
			get;
			set;
		}

		/// <summary>
		/// 番組抽出を終了する時間帯を UTC で取得または設定します。
		/// Gets an end time.
		/// </summary>
		[Category("Recording Time")]
		DateTime EndTime {
			// Can be changed with IRemoteRecorder.ResetTime.
			[return: MarshalAs(UnmanagedType.Struct)]
			get;
			set;
		}
	}
}
