/*
 * Builds a lowercase extension-to-Content-Type table once per process from the "Content Type"
 * values of the dot-prefixed subkeys of HKEY_CLASSES_ROOT, then overrides one entry. Map looks up
 * an extension case-insensitively and returns null when it is unknown. OctetStream exposes the
 * generic binary type as a separate value.
 */
using System.Collections.Generic;
using Microsoft.Win32;

namespace Bon
{
	/// <summary>
	/// ファイル拡張子(.ext)からContent-Typeを求めるクラス。
	/// </summary>
	internal static class ContentTypeMapper
	{
		private static readonly Dictionary<string, string> contentTypes_;

		static ContentTypeMapper()
		{
			contentTypes_ = new Dictionary<string, string>();
			foreach (string subKeyName in Registry.ClassesRoot.GetSubKeyNames())
			{
				if (subKeyName.StartsWith("."))
				{
					using (RegistryKey subKey = Registry.ClassesRoot.OpenSubKey(subKeyName))
					{
						string contentType = subKey.GetValue("Content Type") as string;
						if (!string.IsNullOrEmpty(contentType))
						{
							contentTypes_.Add(subKeyName.ToLowerInvariant(), contentType);
						}
					}
				}
			}
			contentTypes_[".dpr"] = "text/html"; // HTTP/1.1(RFC2616) では Content-Type はなにかあるはず
		}
		public static string OctetStream
		{
			get
			{
				return "application/octet-stream";
			}
		}
		public static string Map(string extension)
		{
			string contentType = null;
			// On a miss TryGetValue leaves contentType null. For example, Map(".XYZ") looks up
			// ".xyz"; a null extension throws NullReferenceException.
			contentTypes_.TryGetValue(extension.ToLowerInvariant(), out contentType);
			return contentType;
		}
	}
}
