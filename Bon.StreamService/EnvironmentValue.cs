using System;
using System.Collections;
using System.Collections.Generic;

namespace Bon
{
	/// <summary>
	/// 環境値クラス
	/// </summary>
	internal sealed class EnvironmentValue : IEnumerable<EnvironmentValue>
	{
		#region 変更不可フィールド

		private readonly string name_;
		private readonly string value_;
		/// <summary>
		/// A list, not a dictionary: the same attribute name may be added twice, and the XML writer
		/// then keeps the last value.
		/// </summary>
		private readonly List<KeyValuePair<string, string>> attributes_ = new List<KeyValuePair<string, string>>();
		private readonly List<EnvironmentValue> children_ = new List<EnvironmentValue>();

		#endregion

		#region コンストラクタ

		/// <summary>
		/// Initializes a new instance of the <see cref="EnvironmentValue"/> class.
		/// </summary>
		/// <param name="name">名前。</param>
		public EnvironmentValue(string name)
		{
			name_ = name;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EnvironmentValue"/> class.
		/// </summary>
		/// <param name="name">名前。</param>
		/// <param name="value">値。</param>
		public EnvironmentValue(string name, string value)
		{
			name_ = name;
			value_ = value;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EnvironmentValue"/> class.
		/// </summary>
		/// <param name="name">名前。</param>
		/// <param name="format">値。</param>
		/// <param name="args"></param>
		public EnvironmentValue(string name, string format, params object[] args)
		{
			name_ = name;
			// String.Format throws FormatException when the format refers to more arguments than
			// are passed.
			value_ = String.Format(format, args);
		}

		#endregion

		#region プロパティ

		/// <summary>
		/// 名前を返す。
		/// </summary>
		public string Name
		{
			get { return name_; }
		}

		/// <summary>
		/// 値を返す。
		/// </summary>
		public string Value
		{
			get { return value_; }
		}

		#endregion

		/// <summary>
		/// 変数を追加する。
		/// </summary>
		/// <param name="value">追加する値。</param>
		public void Add(EnvironmentValue value)
		{
			children_.Add(value);
		}

		/// <summary>
		/// 属性を設定する。
		/// </summary>
		/// <param name="name">名前。</param>
		/// <param name="value">値。</param>
		public void SetAttribute(string name, string value)
		{
			// Appends rather than replaces, so calling this again with a name already set adds
			// another entry.
			attributes_.Add(new KeyValuePair<string, string>(name, value));
		}

		/// <summary>
		/// 属性を設定する。
		/// </summary>
		/// <param name="name">名前。</param>
		/// <param name="format">値。</param>
		/// <param name="args"></param>
		public void SetAttribute(string name, string format, params object[] args)
		{
			SetAttribute(name, String.Format(format, args));
		}

		public IEnumerable<KeyValuePair<string, string>> GetAttributes()
		{
			return attributes_;
		}

		#region IEnumerable<EnvironmentValue> メンバ

		public IEnumerator<EnvironmentValue> GetEnumerator()
		{
			return children_.GetEnumerator();
		}

		#endregion

		#region IEnumerable メンバ

		IEnumerator IEnumerable.GetEnumerator()
		{
			return children_.GetEnumerator();
		}

		#endregion
	}
}
