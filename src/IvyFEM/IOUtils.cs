/*
 * Text helpers for the CAD file format: numbers are written and parsed with the invariant culture,
 * so a decimal point is used whatever the locale.
 */
using System;
using System.Globalization;
using System.IO;

namespace IvyFEM {
	/// <summary>
	/// テキストファイルの読み書きの補助関数
	/// </summary>
	public class IOUtils {
		/// <summary>
		/// 読み込むと同じ値に戻る数値の文字列
		/// </summary>
		public static string ToText(double value) {
			// "R" writes enough digits for double.Parse to return the same value.
			return value.ToString("R", CultureInfo.InvariantCulture);
		}

		public static double ToDouble(string s) {
			return double.Parse(s, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// 1行を空白で分ける (nameがnullでなければ、先頭がnameでない行は形式の誤り)
		/// </summary>
		public static string[] ReadTokens(TextReader reader, string name) {
			string line = reader.ReadLine();
			if (line == null) {
				throw new EndOfStreamException();
			}
			// Only spaces separate tokens; runs of spaces give no empty tokens.
			string[] tokens = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (name != null && (tokens.Length == 0 || tokens[0] != name)) {
				throw new FormatException(line);
			}
			return tokens;
		}
	}
}
