/*
 * Installer that registers this assembly for COM and writes its type library beside it. Install
 * registers with the code base and picks 32- or 64-bit export flags from the current process
 * architecture. It then saves the .tlb and records its path under "typeLibPath" in the saved
 * state. Rollback and Uninstall read that path, delete the file and unregister the assembly.
 * Install logs any failure to the event log and rethrows it; the other two ignore failures.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Bon.Internal
{
	[DesignTimeVisible(false)]
	public sealed class ComRegisterInstaller : Installer, ITypeLibExporterNotifySink
	{
		public ComRegisterInstaller()
		{
		}

		/// <summary>
		/// Only SaveAllChanges is called. The other members exist to hold the vtable order of this
		/// IUnknown-based interface, so that SaveAllChanges falls in the tenth slot; they are never
		/// called.
		/// </summary>
		[Guid("00020406-0000-0000-C000-000000000046")]
		[ComVisible(false)]
		[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		interface ICreateTypeLib
		{
			void CreateTypeInfo();
			void SetName();
			void SetVersion();
			void SetGuid();
			void SetDocString();
			void SetHelpFileName();
			void SetHelpContext();
			void SetLcid();
			void SetLibFlags();
			void SaveAllChanges();
		}

		private static readonly IRegistrationServices service_ = new RegistrationServices();
		private static readonly ITypeLibConverter converter_ = new TypeLibConverter();
		private static readonly IArchitecture architecture_ = new Architecture();

		#region private 関数

		/// <summary>
		/// TypeLib ファイルの保存場所にあるべきパスを取得します。
		/// </summary>
		private string GetTypeLibPath(Assembly assembly)
		{
			// The library takes the assembly's file name with a .tlb extension in the same folder,
			// e.g. dir\Bon.Interfaces.dll gives dir\Bon.Interfaces.tlb.
			string tlbName = string.Format("{0}.tlb", Path.GetFileNameWithoutExtension(assembly.Location));
			return Path.Combine(Path.GetDirectoryName(assembly.Location), tlbName);
		}

		#endregion

		#region Overridable 関数のオーバーライド

		public override void Install(IDictionary stateSaver)
		{
			try {
				// 自分自身を取得します。
				Assembly assembly = Assembly.GetExecutingAssembly();

				// アセンブリーの COM DLL 登録を行います。

				service_.RegisterAssembly(assembly, AssemblyRegistrationFlags.SetCodeBase);

				// COM 登録のオプションを計算します。

				TypeLibExporterFlags exporterFlags = TypeLibExporterFlags.None;

				// Only INTEL and AMD64 processes are accepted. Any other architecture throws after
				// RegisterAssembly has already run, before any .tlb is written, so a rollback will
				// only unregister.
				switch (architecture_.CurrentProcess) {
					case ProcessorArchitecture.INTEL:
						exporterFlags = TypeLibExporterFlags.ExportAs32Bit;
						break;
					case ProcessorArchitecture.AMD64:
						exporterFlags = TypeLibExporterFlags.ExportAs64Bit;
						break;
					default:
						throw new InvalidOperationException("Operation system platform not supported: " + architecture_.CurrentProcess);
				}

				// 型ライブラリ (TLB) ファイルを作成して保存します。

				string typeLibPath = GetTypeLibPath(assembly);
				ICreateTypeLib typeLib = (ICreateTypeLib)converter_.ConvertAssemblyToTypeLib(assembly, typeLibPath, exporterFlags, this);
				typeLib.SaveAllChanges();

				// 型ライブラリ (TLB) ファイルの位置を覚えます。
				// （コンポーネントの登録解除時、この型ライブラリをアンインストールする。）

				stateSaver.Add("typeLibPath", typeLibPath);

			}
			catch (Exception ex) {
				EventLog.WriteEntry("ComRegisterInstaller", ex.ToString(), EventLogEntryType.Error);
				throw;
			}

			// Nested installers run only after this assembly's own steps have succeeded.
			base.Install(stateSaver);
		}

		public override void Rollback(IDictionary savedState)
		{
			// Base rollback runs first. The missing-key case (null path) covers an Install that
			// failed before the path was saved.
			base.Rollback(savedState);
			try {
				// TLB を削除する。

				string typeLibPath = savedState["typeLibPath"] as string;
				if (typeLibPath != null) {
					File.Delete(typeLibPath);
				}

				// 登録を解除する。

				Assembly assembly = Assembly.GetExecutingAssembly();
				service_.UnregisterAssembly(assembly);
			}
			catch{
				// ロールバックに失敗しても無視する。
			}
		}

		public override void Uninstall(IDictionary savedState)
		{
			base.Uninstall(savedState);

			try {
				// TLB を削除する。

				string typeLibPath = savedState["typeLibPath"] as string;
				if (typeLibPath != null)
					File.Delete(typeLibPath);

				// 登録を解除する。

				Assembly assembly = Assembly.GetExecutingAssembly();
				service_.UnregisterAssembly(assembly);
			}
			catch {
				// アンインストールに失敗しても無視する。
			}
		}

		#endregion

		#region ITypeLibExporterNotifySink メンバ

		/// <summary>
		/// Export events are ignored.
		/// </summary>
		void ITypeLibExporterNotifySink.ReportEvent(ExporterEventKind eventKind, int eventCode, string eventMsg)
		{
		}

		object ITypeLibExporterNotifySink.ResolveRef(Assembly assembly)
		{
			// Returning null means no referenced assembly gets a type library through this sink.
			return null;
		}

		#endregion
	}
}
