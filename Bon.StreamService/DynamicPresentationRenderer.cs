using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Xsl;

namespace Bon
{
	using XsltArgumentList = System.Xml.Xsl.XsltArgumentList;
	using XPathNavigable = System.Xml.XPath.IXPathNavigable;

	/// <summary>
	/// 動的プレゼンテーション生成クラス
	/// </summary>
	internal sealed class DynamicPresentationRenderer
	{
		private static readonly XmlReaderSettings settings_;
		static DynamicPresentationRenderer()
		{
			settings_ = new XmlReaderSettings();
			settings_.CheckCharacters = true;
			settings_.CloseInput = false;
			settings_.ConformanceLevel = ConformanceLevel.Document;
			settings_.IgnoreComments = false;
			settings_.IgnoreProcessingInstructions = false;
			settings_.IgnoreWhitespace = false;
			settings_.ProhibitDtd = false;
			settings_.XmlResolver = null;
#if !PocketPC
			settings_.ValidationFlags =
				XmlSchemaValidationFlags.ProcessIdentityConstraints |
				XmlSchemaValidationFlags.ProcessInlineSchema |
				XmlSchemaValidationFlags.ProcessSchemaLocation |
				XmlSchemaValidationFlags.AllowXmlAttributes;
#endif
		}

		private readonly XmlDocument document_ = new XmlDocument();
		private readonly string nodeName_;
		private readonly XmlElement rootElement_;

		/// <summary>
		/// Initializes a new instance of the <see cref="DynamicPresentationRenderer"/> class.
		/// </summary>
		/// <param name="rootName">ルートノードの名前。</param>
		/// <param name="nodeName">ノードの名前。</param>
		public DynamicPresentationRenderer(string rootName, string nodeName)
		{
			nodeName_ = nodeName;

			XmlProcessingInstruction decl = document_.CreateProcessingInstruction("xml", "version=\"1.0\"");
			document_.AppendChild(decl);
			rootElement_ = document_.CreateElement(rootName);
			document_.AppendChild(rootElement_);
		}

		private void Add(XmlElement parent, EnvironmentValue value)
		{
			XmlElement node = document_.CreateElement(nodeName_);
			if (!String.IsNullOrEmpty(value.Value))
			{
				XmlText text = document_.CreateTextNode(value.Value);
				node.AppendChild(text);
			}
			node.SetAttribute("name", value.Name);
			foreach (KeyValuePair<string, string> attribute in value.GetAttributes())
			{
				node.SetAttribute(attribute.Key, attribute.Value);
			}
			foreach (EnvironmentValue child in value)
			{
				Add(node, child);
			}
			parent.AppendChild(node);
		}

		/// <summary>
		/// 新しい要素を追加する。
		/// </summary>
		/// <param name="value">追加する値。</param>
		public void Add(EnvironmentValue value)
		{
			Add(rootElement_, value);
		}

		/// <summary>
		/// 新しい要素を追加する。
		/// </summary>
		/// <param name="values">追加する値の一覧。</param>
		public void Add(IEnumerable<EnvironmentValue> values)
		{
			foreach (EnvironmentValue value in values)
			{
				Add(value);
			}
		}

		public void Render(string styleSheetUrl, Stream outputStream)
		{
			XmlProcessingInstruction node = document_.CreateProcessingInstruction("xml-stylesheet", String.Format("type=\"text/xsl\" href=\"{0}\"", styleSheetUrl));
			document_.InsertBefore(node, rootElement_);
			document_.Save(outputStream);
			document_.RemoveChild(node);
		}

		public void Render(Stream styleSheetStream, Stream outputStream)
		{
			XslCompiledTransform xslt = new XslCompiledTransform();
			xslt.Load(XmlReader.Create(styleSheetStream, settings_));
			xslt.Transform(document_, null, outputStream);
		}
	}
}
