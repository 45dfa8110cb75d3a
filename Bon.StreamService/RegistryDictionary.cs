/*
 * Presents the values of one registry key as a string-keyed dictionary of strings, also usable
 * through the non-generic IDictionary, IList and ICollection interfaces. The constructor opens the
 * subkey, creating it when the instance is writable and the subkey is missing. Every member then
 * reads or writes the live key and converts each stored value to a string with the given culture.
 * Keys, Values and the enumerators are snapshots taken at call time and do not follow later
 * changes. Dispose, or the finalizer, releases the key once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using Microsoft.Win32;

namespace Bon
{
	internal sealed class RegistryDictionary : IDictionary<string, string>, IDictionary, IList, IDisposable
	{
		/// <summary>
		/// Detected once per process: Mono defines the Mono.Runtime type and the .NET Framework
		/// does not.
		/// </summary>
		private static readonly bool isMono_ = Type.GetType("Mono.Runtime") != null;
		private RegistryKey key_;
		private readonly bool writable_;
		private readonly CultureInfo cultureInfo_;

		public RegistryDictionary(RegistryKey key, string path, bool writable, CultureInfo cultureInfo)
		{
			writable_ = writable;
			cultureInfo_ = cultureInfo;
			try
			{
				// OpenSubKey returns null rather than throwing when the subkey does not exist.
				key_ = key.OpenSubKey(path, writable_);
			}
			catch
			{
				// A writable instance goes on to create the key below; a read-only one passes on the
				// real cause of the failure.
				if (!writable_)
				{
					throw;
				}
			}
			// For a read-only instance over a missing subkey, key_ stays null, and any member that
			// uses it throws NullReferenceException.
			if ((key_ == null) && writable_)
			{
				key_ = key.CreateSubKey(path);
			}
		}

		/// <summary>
		/// Runs only if Dispose was never called, because Dispose suppresses finalization once it
		/// has released the key.
		/// </summary>
		~RegistryDictionary()
		{
			Dispose();
		}

		#region IDisposable メンバ

		public void Dispose()
		{
			if (key_ != null)
			{
				// Mono shares one handle among the RegistryKey objects of a key, so closing this one
				// would close the key under every other dictionary over it; there it is only flushed.
				if (isMono_)
				{
					key_.Flush();
				}
				else
				{
					key_.Close();
				}
				key_ = null;
				// Suppressed only after a real release, so a second Dispose call finds key_ null
				// and does nothing.
				GC.SuppressFinalize(this);
			}
		}
		#endregion

		public string Name
		{
			get
			{
				return key_.Name;
			}
		}

		#region ICollection<KeyValuePair<string,string>> メンバ

		public int Count
		{
			get
			{
				return key_.ValueCount;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return !writable_;
			}
		}

		public bool IsSynchronized
		{
			get
			{
				return false;
			}
		}

		public object SyncRoot
		{
			get
			{
				return this;
			}
		}
		#endregion

		#region IDictionary<string,string> メンバ

		public ICollection<string> Keys
		{
			get
			{
				return key_.GetValueNames();
			}
		}

		/// <summary>
		/// Collects the values present at call time into an array. Names whose value has vanished
		/// since GetValueNames are skipped, so the result can be shorter than Keys.
		/// </summary>
		public ICollection<string> Values
		{
			get
			{
				List<string> collection = new List<string>();
				foreach (string valueName in key_.GetValueNames())
				{
					object rawValue = key_.GetValue(valueName);
					if (rawValue != null)
					{
						string value = Convert.ToString(rawValue, cultureInfo_);
						collection.Add(value);
					}
				}
				return collection.ToArray();
			}
		}

		public string this[string key]
		{
			get
			{
				// GetValue returns null for a missing name, which is reported as
				// KeyNotFoundException. A REG_DWORD of 30 reads back as the text "30".
				object rawValue = key_.GetValue(key);
				if (rawValue == null)
				{
					throw new KeyNotFoundException(key);
				}
				string value = Convert.ToString(rawValue, cultureInfo_);
				return value;
			}
			set
			{
				// SetValue with a string stores REG_SZ, so a value that was numeric becomes text
				// once written through this indexer. An existing name is overwritten.
				key_.SetValue(key, value);
			}
		}

		public bool ContainsKey(string key)
		{
			return key_.GetValue(key) != null;
		}

		public bool TryGetValue(string key, out string value)
		{
			object rawValue = key_.GetValue(key);
			if (rawValue == null)
			{
				value = null;
				return false;
			}
			else
			{
				value = Convert.ToString(rawValue, cultureInfo_);
				return true;
			}
		}

		/// <summary>
		/// Unlike Dictionary.Add, an existing name is overwritten rather than rejected.
		/// </summary>
		public void Add(string key, string value)
		{
			key_.SetValue(key, value);
		}

		public bool Remove(string key)
		{
			try
			{
				// With true, a missing name raises ArgumentException, which is turned into the
				// false result.
				key_.DeleteValue(key, true);
			}
			catch (ArgumentException)
			{
				return false;
			}
			return true;
		}

		public void Clear()
		{
			foreach (string name in key_.GetValueNames())
			{
				// Passing false ignores a value that disappears between the listing and the
				// deletion.
				key_.DeleteValue(name, false);
			}
		}
		#endregion

		#region IEnumerable<KeyValuePair<string,string>> メンバ

		public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
		{
			List<KeyValuePair<string, string>> collection = new List<KeyValuePair<string, string>>();
			foreach (string valueName in key_.GetValueNames())
			{
				object rawValue = key_.GetValue(valueName);
				if (rawValue != null)
				{
					string value = Convert.ToString(rawValue, cultureInfo_);
					collection.Add(new KeyValuePair<string, string>(valueName, value));
				}
			}
			return collection.GetEnumerator();
		}
		#endregion

		#region ICollection<KeyValuePair<string,string>> メンバ

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public void Add(KeyValuePair<string, string> item)
		{
			key_.SetValue(item.Key, item.Value);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public bool Contains(KeyValuePair<string, string> item)
		{
			object rawValue = key_.GetValue(item.Key);
			if (rawValue == null)
			{
				return false;
			}
			string value = Convert.ToString(rawValue, cultureInfo_);
			// Ordinal comparison of the culture-converted text. For example, a pair with value
			// "30" matches a stored DWORD 30.
			return item.Value.Equals(value);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public void CopyTo(KeyValuePair<string, string>[] array, int arrayIndex)
		{
			// No bounds check: the array must have room for every value from arrayIndex onward, or
			// IndexOutOfRangeException is thrown partway through.
			int index = arrayIndex;
			foreach (string valueName in key_.GetValueNames())
			{
				object rawValue = key_.GetValue(valueName);
				if (rawValue != null)
				{
					string value = Convert.ToString(rawValue, cultureInfo_);
					array[index++] = new KeyValuePair<string, string>(valueName, value);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public bool Remove(KeyValuePair<string, string> item)
		{
			object rawValue = key_.GetValue(item.Key);
			if (rawValue == null)
			{
				return false;
			}
			string value = Convert.ToString(rawValue, cultureInfo_);
			if (!item.Value.Equals(value))
			{
				return false;
			}
			key_.DeleteValue(item.Key);
			return true;
		}
		#endregion

		#region IDictionary メンバ

		bool IDictionary.IsFixedSize
		{
			get
			{
				return false;
			}
		}

		ICollection IDictionary.Keys
		{
			get
			{
				return key_.GetValueNames();
			}
		}

		ICollection IDictionary.Values
		{
			get
			{
				List<string> collection = new List<string>();
				foreach (string valueName in key_.GetValueNames())
				{
					object rawValue = key_.GetValue(valueName);
					if (rawValue != null)
					{
						string value = Convert.ToString(rawValue, cultureInfo_);
						collection.Add(value);
					}
				}
				return collection.ToArray();
			}
		}

		bool IDictionary.Contains(object key)
		{
			// "as string" turns a key that is not a string into null before it reaches the string
			// members.
			return ContainsKey(key as string);
		}

		object IDictionary.this[object key]
		{
			get
			{
				return this[key as string];
			}
			set
			{
				this[key as string] = (value as string);
			}
		}

		void IDictionary.Add(object key, object value)
		{
			Add(key as string, value as string);
		}

		void IDictionary.Remove(object key)
		{
			Remove(key as string);
		}

		IDictionaryEnumerator IDictionary.GetEnumerator()
		{
			// The snapshot is a Hashtable, so this enumerator yields pairs in hash order rather
			// than registry order.
			Hashtable collection = new Hashtable();
			foreach (string valueName in key_.GetValueNames())
			{
				object rawValue = key_.GetValue(valueName);
				if (rawValue != null)
				{
					string value = Convert.ToString(rawValue, cultureInfo_);
					collection.Add(valueName, value);
				}
			}
			return collection.GetEnumerator();
		}
		#endregion

		#region IList メンバ

		bool IList.IsFixedSize
		{
			get
			{
				return false;
			}
		}

		object IList.this[int index]
		{
			get
			{
				throw new NotSupportedException("The method or operation is not supported.");
			}
			set
			{
				throw new NotSupportedException("The method or operation is not supported.");
			}
		}

		bool IList.Contains(object value)
		{
			// The cast throws InvalidCastException for anything that is not a
			// KeyValuePair<string,string>.
			return Contains((KeyValuePair<string, string>)value);
		}

		int IList.IndexOf(object value)
		{
			throw new NotSupportedException("The method or operation is not supported.");
		}

		int IList.Add(object value)
		{
			Add((KeyValuePair<string, string>)value);
			// Assumes the value landed last. With two values present, adding a new name makes
			// Count 3 and returns 2; overwriting an existing name leaves Count at 2 and returns 1.
			return Count - 1;
		}

		void IList.Insert(int index, object value)
		{
			throw new NotSupportedException("The method or operation is not supported.");
		}

		void IList.Remove(object value)
		{
			Remove((KeyValuePair<string, string>)value);
		}

		void IList.RemoveAt(int index)
		{
			throw new NotSupportedException("The method or operation is not supported.");
		}

		#endregion

		#region ICollection メンバ

		void ICollection.CopyTo(Array array, int index)
		{
			// Only a KeyValuePair<string,string>[] array is accepted; other array types throw
			// InvalidCastException.
			CopyTo((KeyValuePair<string, string>[])array, index);
		}

		#endregion

		#region IEnumerable メンバ

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion
	}
}
