/*
 * A Windows service shell that forwards start and stop requests to a StreamManager created with
 * the instance. Dispose releases that manager once and clears the field on either disposal path.
 * Its static ServiceName is the name the installer and the event log source also use.
 */
using System.ComponentModel;
using System.ServiceProcess;

namespace Bon
{
	/// <summary>MPEG-TSストリーミングサービス
	/// </summary>
	[DesignTimeVisible(false)]
	internal class StreamService : ServiceBase
	{
		#region コンポーネント デザイナ生成変数

		private IContainer components = null;

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}

		#endregion

		private StreamManager manager_ = new StreamManager();

		/// <summary>コンストラクタ
		/// </summary>
		public StreamService()
		{
			InitializeComponent();
			// Copies the static name into ServiceBase.ServiceName, which the static property of
			// the same name hides.
			base.ServiceName = StreamService.ServiceName;
		}

		/// <summary> 
		/// 使用されているすべてのリソースをクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
		protected override void Dispose(bool disposing)
		{
			if (manager_ != null)
			{
				manager_.Dispose();
				manager_ = null;
			}
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>サービス名を返す。
		/// </summary>
		public static string ServiceName
		{
			get
			{
				return "Bon.StreamService";
			}
		}

		/// <summary>サービスの開始処理
		/// </summary>
		protected override void OnStart(string[] args)
		{
			manager_.Start();
		}

		/// <summary>サービスの終了処理
		/// </summary>
		protected override void OnStop()
		{
			manager_.Stop();
		}
	}
}
