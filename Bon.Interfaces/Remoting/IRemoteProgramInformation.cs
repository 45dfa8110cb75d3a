using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Bon.Remoting
{
	/// <summary>
	/// リモート アプリケーション用のプログラムの情報。
	/// Program information.
	/// </summary>
	[Guid("6C3BE848-81F3-444b-9306-9C74D65520C3")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[ComVisible(true)]
	public interface IRemoteProgramInformation
	{
		/// <summary>
		/// 現在の Service ID を取得します。
		/// Service ID.
		/// </summary>
		[Category("Program Information")]
		[Description("Service ID.")]
		int ServiceID {
			// This interface flattens IProgramInformation and IEpgData into one remote object, so
			// a single remote call yields all of its fields.
			[return: MarshalAs(UnmanagedType.I4)]
			get;
		}

		/// <summary>
		/// PID を取得します。
		/// Program's video ID.
		/// </summary>
		[Category("Program Information")]
		[Description("Program's video ID.")]
		int ProgramVideoID {
			// The three PID properties are for video, audio and PCR, in that order.
			// Returned as an I4.
			[return: MarshalAs(UnmanagedType.I4)]
			get;
		}

		/// <summary>
		/// PID を取得します。
		/// Program's audio ID.
		/// </summary>
		[Category("Program Information")]
		[Description("Program's audio ID.")]
		int ProgramAudioID {
			// Returned as an I4.
			[return: MarshalAs(UnmanagedType.I4)]
			get;
		}

		/// <summary>
		/// PID を取得します。
		/// Program's PCR ID.
		/// </summary>
		[Category("Program Information")]
		[Description("Program's PCR ID.")]
		int ProgramPcrID {
			// Returned as an I4.
			[return: MarshalAs(UnmanagedType.I4)]
			get;
		}

		/// <summary>
		/// サービス名を取得します。
		/// Program's service name.
		/// </summary>
		[Category("Program Information")]
		[Description("Program's service name.")]
		string ServiceName {
			// Returned as a BSTR.
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		/// <summary>
		/// リモート アプリケーション間での EPG 情報の情報の完成状態を取得します。
		/// This information completion status.
		/// </summary>
		[Category("Program Information")]
		[Description("This information completion status.")]
		EpgDataStates EpgDataStatus {
			// Tells which of the EPG properties below hold values; the rest keep their defaults.
			// Shows how complete the EPG fields below are.
			[return: MarshalAs(UnmanagedType.I4)]
			get;
		}

		/// <summary>
		/// ネットワーク上で一意なイベント ID を取得します。
		/// Program ID.
		/// </summary>
		/// <remarks>他サービスの同一イベント IDとは比較しないでください。</remarks>
		[Category("Event ID")]
		[Description("Program ID.")]
		int ProgramID {
			// -1 when EventIDStored is not set.
			// Returned as an I4.
			[return: MarshalAs(UnmanagedType.I4)]
			get;
		}

		/// <summary>
		/// このイベントの開始時刻 (UTC) を取得します。
		/// Program's start time.
		/// </summary>
		[Category("Event ID")]
		[Description("Program's start time.")]
		DateTime StartTime {
			// DateTime.MinValue when EventIDStored is not set.
			// Returned with UnmanagedType.Struct.
			[return: MarshalAs(UnmanagedType.Struct)]
			get;
		}

		/// <summary>
		/// このイベントの終了時刻 (UTC) を取得します。(= Start Time + Duration)
		/// Program's end time.
		/// </summary>
		[Category("Event ID")]
		[Description("Program's end time.")]
		DateTime EndTime {
			// Returned with UnmanagedType.Struct.
			[return: MarshalAs(UnmanagedType.Struct)]
			get;
		}

		/// <summary>
		/// 現在のサービスの Free CA の状態を取得します。
		/// Is program scrambled?
		/// </summary>
		[Category("Event ID")]
		[Description("Is program scrambled?")]
		bool IsScrambled {
			// Returned as a VariantBool.
			[return: MarshalAs(UnmanagedType.VariantBool)]
			get;
		}

		/// <summary>
		/// 番組名を取得します。
		/// Program's title.
		/// </summary>
		[Category("Short Information")]
		[Description("Program's title.")]
		string EventTitle {
			// Returned as a BSTR.
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		/// <summary>
		/// 番組情報の概要を取得します。
		/// Program's information.
		/// </summary>
		[Category("Short Information")]
		[Description("Program's information.")]
		string EventInfo {
			// Returned as a BSTR.
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		/// <summary>
		/// 番組情報の詳細を取得します。
		/// Program's information. (Detail)
		/// </summary>
		[Category("Extend Information")]
		[Description("Program's information. (Detail)")]
		string EventDetail {
			// Returned as a BSTR.
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		/// <summary>
		/// 映像の垂直解像度を取得します。
		/// Program's video vertical resolution.
		/// </summary>
		[Category("Video Information")]
		[Description("Program's video vertical resolution.")]
		int VideoResolution {
			// -1 when VideoInfoStored is not set.
			// Holds the vertical resolution only.
			[return: MarshalAs(UnmanagedType.I4)]
			get;
		}

		/// <summary>
		/// プログレッシブ形式か否かを取得します。
		/// Is program video with progressive scan?
		/// </summary>
		[Category("Video Information")]
		[Description("Is program video with progressive scan?")]
		bool IsVideoProgressive {
			// Returned as a VariantBool.
			[return: MarshalAs(UnmanagedType.VariantBool)]
			get;
		}

		/// <summary>
		/// ワイド (16：9?) かを取得します。
		/// Is program video with wide aspect ratio?
		/// </summary>
		[Category("Video Information")]
		[Description("Is program video with wide aspect ratio?")]
		bool IsVideoAspectWide {
			// Returned as a VariantBool.
			[return: MarshalAs(UnmanagedType.VariantBool)]
			get;
		}

		/// <summary>
		/// パンアンドスキャンか否かを取得します。
		/// Is program video with pan and scan?
		/// </summary>
		[Category("Video Information")]
		[Description("Is program video with pan and scan?")]
		bool IsVideoPanAndScan {
			// Returned as a VariantBool.
			[return: MarshalAs(UnmanagedType.VariantBool)]
			get;
		}

		/// <summary>
		/// 番組の音声モードを取得します。
		/// Program's audio mode.
		/// </summary>
		[Category("Audio Information")]
		[Description("Program's audio mode.")]
		AudioModes AudioMode {
			// Returned as an I4.
			[return: MarshalAs(UnmanagedType.I4)]
			get;
		}

		/// <summary>
		/// 番組のジャンルコードを取得します。
		/// Program's genre code.
		/// </summary>
		[Category("Content Information")]
		[Description("Program's genre code.")]
		int Genre {
			// -1 when ContentInfoStored is not set.
			// Holds the combined genre code; there are no per-level accessors here.
			[return: MarshalAs(UnmanagedType.I4)]
			get;
		}
	}
}
