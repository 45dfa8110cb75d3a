using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Bon.Remoting
{
	/// <summary>
	/// リモート アプリケーション用のプログラムの情報。
	/// </summary>
	[Guid("6C3BE848-81F3-444b-9306-9C74D65520C3")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[ComVisible(true)]
	public interface IRemoteProgramInformation
	{
		/// <summary>
		/// 現在の Service ID を取得します。
		/// </summary>
		int ServiceID {
			get;
		}

		/// <summary>
		/// PID を取得します。
		/// </summary>
		int ProgramVideoID {
			// The three PID properties are for video, audio and PCR, in that order.
			get;
		}

		/// <summary>
		/// PID を取得します。
		/// </summary>
		int ProgramAudioID {
			get;
		}

		/// <summary>
		/// PID を取得します。
		/// </summary>
		int ProgramPcrID {
			get;
		}

		/// <summary>
		/// サービス名を取得します。
		/// </summary>
		string ServiceName {
			get;
		}

		/// <summary>
		/// リモート アプリケーション間での EPG 情報の情報の完成状態を取得します。
		/// </summary>
		EpgDataStates EpgDataStatus {
			// Tells which of the EPG properties below hold values; the rest keep their defaults.
			get;
		}

		/// <summary>
		/// ネットワーク上で一意なイベント ID を取得します。
		/// </summary>
		/// <remarks>他サービスの同一イベント IDとは比較しないでください。</remarks>
		int ProgramID {
			// -1 when EventIDStored is not set.
			get;
		}

		/// <summary>
		/// このイベントの開始時刻 (UTC) を取得します。
		/// </summary>
		DateTime StartTime {
			// DateTime.MinValue when EventIDStored is not set.
			get;
		}

		/// <summary>
		/// このイベントの終了時刻 (UTC) を取得します。(= Start Time + Duration)
		/// </summary>
		DateTime EndTime {
			get;
		}

		/// <summary>
		/// 現在のサービスの Free CA の状態を取得します。
		/// </summary>
		bool IsScrambled {
			get;
		}

		/// <summary>
		/// 番組名を取得します。
		/// </summary>
		string EventTitle {
			get;
		}

		/// <summary>
		/// 番組情報の概要を取得します。
		/// </summary>
		string EventInfo {
			get;
		}

		/// <summary>
		/// 番組情報の詳細を取得します。
		/// </summary>
		string EventDetail {
			get;
		}

		/// <summary>
		/// 映像の垂直解像度を取得します。
		/// </summary>
		int VideoResolution {
			// -1 when VideoInfoStored is not set.
			get;
		}

		/// <summary>
		/// プログレッシブ形式か否かを取得します。
		/// </summary>
		bool IsVideoProgressive {
			get;
		}

		/// <summary>
		/// ワイド (16：9?) かを取得します。
		/// </summary>
		bool IsVideoAspectWide {
			get;
		}

		/// <summary>
		/// パンアンドスキャンか否かを取得します。
		/// </summary>
		bool IsVideoPanAndScan {
			get;
		}

		/// <summary>
		/// 番組の音声モードを取得します。
		/// </summary>
		AudioModes AudioMode {
			get;
		}

		/// <summary>
		/// 番組のジャンルコードを取得します。
		/// </summary>
		int Genre {
			// -1 when ContentInfoStored is not set.
			get;
		}
	}
}
