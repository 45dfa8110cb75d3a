using System.Text;

namespace Bon.Internal
{
	/// <summary>
	/// Decodes the 8-unit character coding that broadcast SI text uses (ARIB STD-B24): the kanji
	/// (JIS X 0208), alphanumeric, hiragana, katakana and JIS X 0201 katakana graphic sets with
	/// their designation, locking and single shift codes. Colours, sizes, DRCS, mosaics and the
	/// additional symbols are skipped.
	/// </summary>
	internal static class AribString
	{
		private const int Kanji = 0x42;
		private const int Alphanumeric = 0x4A;
		private const int Hiragana = 0x30;
		private const int Katakana = 0x31;
		private const int JisKatakana = 0x49;
		private const int JisKanji1 = 0x39;
		private const int ProportionalAlphanumeric = 0x36;
		private const int ProportionalHiragana = 0x37;
		private const int ProportionalKatakana = 0x38;
		/// <summary>
		/// Sets whose characters are skipped; 0x100 marks a two-byte set.
		/// </summary>
		private const int Skipped = 0x200;
		private const int TwoBytes = 0x100;

		private static readonly Encoding eucJp_ = Encoding.GetEncoding("euc-jp");
		private const string KanaSymbols = "ゝゞー。「」、・";
		private const string KatakanaSymbols = "ヽヾー。「」、・";

		internal static string Decode(byte[] data, int offset, int length)
		{
			// G0 kanji, G1 alphanumeric, G2 hiragana, G3 katakana; GL is G0 and GR is G2.
			int[] g = { Kanji | TwoBytes, Alphanumeric, Hiragana, Katakana };
			int gl = 0, gr = 2;
			StringBuilder text = new StringBuilder();
			int end = offset + length;
			int i = offset;
			while (i < end) {
				int c = data[i];
				if (c == 0x1B) {
					i = Escape(data, i + 1, end, g, ref gl, ref gr);
					continue;
				}
				if (c == 0x0E) { gl = 1; ++i; continue; }
				if (c == 0x0F) { gl = 0; ++i; continue; }
				if (c == 0x19 || c == 0x1D) {
					// Single shift: the next character only, from G2 or G3.
					int set = g[c == 0x19 ? 2 : 3];
					i = Put(text, set, data, i + 1, end);
					continue;
				}
				if (c == 0x0D || c == 0x0A) { text.Append("\r\n"); ++i; continue; }
				if (c == 0x20) { text.Append(' '); ++i; continue; }
				if (c < 0x20) { i += ControlLength(data, i, end); continue; }
				if (c >= 0x21 && c <= 0x7E) { i = Put(text, g[gl], data, i, end); continue; }
				if (c >= 0xA1 && c <= 0xFE) { i = Put(text, g[gr], data, i, end); continue; }
				if (c >= 0x80 && c <= 0x9F) { i += ControlLength(data, i, end); continue; }
				++i;
			}
			return text.ToString();
		}

		/// <summary>
		/// Writes one character of a set and returns the index after it.
		/// </summary>
		private static int Put(StringBuilder text, int set, byte[] data, int i, int end)
		{
			if (i >= end)
				return end;
			if ((set & TwoBytes) != 0) {
				if (i + 1 >= end)
					return end;
				int c1 = data[i] & 0x7F, c2 = data[i + 1] & 0x7F;
				// The two-byte sets that are not skipped are the kanji ones; their rows 90 to 94
				// hold the additional symbols.
				if ((set & Skipped) == 0 && c1 >= 0x21 && c1 < 0x7A)
					text.Append(eucJp_.GetString(new byte[] { (byte)(c1 | 0x80), (byte)(c2 | 0x80) }));
				return i + 2;
			}
			int c = data[i] & 0x7F;
			// A skipped set carries the Skipped bit, so it matches none of the cases.
			switch (set) {
				case Alphanumeric:
				case ProportionalAlphanumeric:
					text.Append((char)c);
					break;
				case Hiragana:
				case ProportionalHiragana:
					if (c <= 0x73)
						text.Append((char)(0x3041 + c - 0x21));
					else if (c >= 0x77)
						text.Append(KanaSymbols[c - 0x77]);
					break;
				case Katakana:
				case ProportionalKatakana:
					if (c <= 0x76)
						text.Append((char)(0x30A1 + c - 0x21));
					else
						text.Append(KatakanaSymbols[c - 0x77]);
					break;
				case JisKatakana:
					if (c <= 0x5F)
						text.Append((char)(0xFF61 + c - 0x21));
					break;
			}
			return i + 1;
		}

		/// <summary>
		/// Reads an escape sequence (after ESC): a locking shift or a designation.
		/// </summary>
		private static int Escape(byte[] data, int i, int end, int[] g, ref int gl, ref int gr)
		{
			if (i >= end)
				return end;
			int c = data[i];
			switch (c) {
				case 0x6E: gl = 2; return i + 1;
				case 0x6F: gl = 3; return i + 1;
				case 0x7E: gr = 1; return i + 1;
				case 0x7D: gr = 2; return i + 1;
				case 0x7C: gr = 3; return i + 1;
			}
			bool twoBytes = false;
			if (c == 0x24) {
				twoBytes = true;
				if (++i >= end)
					return end;
				c = data[i];
				if (c < 0x28 || c > 0x2B) {
					// ESC 0x24 F designates a two-byte set to G0.
					g[0] = Set(c, true, false);
					return i + 1;
				}
			}
			if (c < 0x28 || c > 0x2B)
				return i + 1;
			int index = c - 0x28;
			if (++i >= end)
				return end;
			bool drcs = data[i] == 0x20;
			if (drcs && ++i >= end)
				return end;
			g[index] = Set(data[i], twoBytes, drcs);
			return i + 1;
		}

		private static int Set(int final, bool twoBytes, bool drcs)
		{
			int set = final | (twoBytes ? TwoBytes : 0);
			bool known = !drcs && (twoBytes ? (final == Kanji || final == JisKanji1) :
				(final == Alphanumeric || final == ProportionalAlphanumeric || final == Hiragana || final == ProportionalHiragana ||
				 final == Katakana || final == ProportionalKatakana || final == JisKatakana));
			return known ? set : set | Skipped;
		}

		/// <summary>
		/// Length of a control function with its parameters (C0 and C1 codes).
		/// </summary>
		private static int ControlLength(byte[] data, int i, int end)
		{
			switch (data[i]) {
				case 0x16: return 2;						// PAPF
				case 0x1C: return 3;						// APS
				case 0x8B: case 0x91: case 0x93: case 0x94: case 0x97: case 0x98:
					return 2;								// SZX, FLC, POL, WMM, HLC, RPC
				case 0x90:									// COL
					return (i + 1 < end && data[i + 1] == 0x20) ? 3 : 2;
				case 0x92:									// CDC
					return (i + 1 < end && data[i + 1] == 0x20) ? 3 : 2;
				case 0x9D:									// TIME
					return 3;
				case 0x9B: {								// CSI: parameters up to the final byte
					int j = i + 1;
					while (j < end && !(data[j] >= 0x40 && data[j] <= 0x7E))
						++j;
					return j + 1 - i;
				}
				default:
					return 1;
			}
		}
	}
}
