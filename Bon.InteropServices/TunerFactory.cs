/*
 * Scans this assembly's folder for BonDriver_*.dll files, loads each one and, for every exported
 * concrete ITunerDevice type with a public parameterless constructor, creates a short-lived
 * instance to read its names, tuning spaces and channels into a TunerDefinition. The list is
 * stored in tunerDefinitions_ as one array.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Bon
{
	public sealed partial class TunerFactory
	{
		/// <summary>
		/// Finds the device classes in the BonDriver_*.dll assemblies beside this assembly and
		/// builds one definition each, with the tuning spaces and channels that the device names.
		/// </summary>
		private void UpdateTunerDefinitions()
		{
			List<ITunerDefinition> definitions = new List<ITunerDefinition>();
			string folder = Path.GetDirectoryName(typeof(TunerFactory).Assembly.Location);
			string[] files = Directory.GetFiles(folder, "BonDriver_*.dll");
			// Sorting makes the definition order the same on every run, whatever order the file
			// system returns.
			Array.Sort(files, StringComparer.OrdinalIgnoreCase);
			foreach (string file in files) {
				try {
					foreach (Type type in Assembly.LoadFrom(file).GetExportedTypes()) {
						if (type.IsAbstract || !typeof(ITunerDevice).IsAssignableFrom(type) || type.GetConstructor(Type.EmptyTypes) == null)
							continue;
						// The instance is only used to read names, and it is disposed before the
						// next type is tried.
						using (ITunerDevice device = (ITunerDevice)Activator.CreateInstance(type)) {
							string[] spaceNames = device.TuningSpaces;
							ITuningSpaceInformation[] tuningSpaces = new ITuningSpaceInformation[spaceNames.Length];
							for (int i = 0; i < spaceNames.Length; ++i) {
								string[] channelNames = device.GetChannels(i);
								ChannelInformation[] channels = new ChannelInformation[channelNames.Length];
								for (int j = 0; j < channels.Length; ++j)
									channels[j] = new ChannelInformation(channelNames[j]);
								tuningSpaces[i] = new TuningSpaceInformation(spaceNames[i], channels);
							}
							definitions.Add(new TunerDefinition(device.TunerName, device.DeviceName, tuningSpaces, type));
							BonTrace.BON_TRACE(BonTraceType.Debug, "Tuner device class found: {0} ({1})", type.FullName, file);
						}
					}
				}
				catch (Exception ex) {
					// A failing file is logged and skipped, but any definitions it already added
					// stay in the list.
					BonTrace.BON_TRACE(BonTraceType.Warning, "Cannot load tuner device classes: {0}\r\n{1}", file, ex);
				}
			}
			tunerDefinitions_ = definitions.ToArray();
		}
	}
}
