/*
 * Small extension helpers. The List<T> IndexOf overload lets a list be searched for any of several
 * candidate values, and VirtualSerialPort uses it to find start bytes. Other helpers copy a byte
 * range, run an action on a control's own UI thread, and merge dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace UsbTranslator
{
	/// <summary> 拡張メソッド用のクラス </summary>
	static class ExtensionMethods
	{
		#region コレクションネタ
		/// <summary> リストの要素の検索 </summary>
		public static int IndexOf<T>(this List<T> source, List<T> values)
		{
			// Candidates are tried in list order, and the first one found wins, so the result need
			// not be the earliest match: source {0x06, 0x05} with values {0x05, 0x06} gives 1, not
			// 0.
			foreach (T value in values)
			{
				int result = source.IndexOf(value);
				if (result != -1) return result;
			}
			return -1;
		}
		/// <summary> バイト配列の要素の検索 </summary>
		public static int IndexOf(this byte[] source, List<byte> values)
		{
			foreach (byte value in values)
			{
				int result = source.IndexOf(value);
				if (result != -1) return result;
			}
			return -1;
		}
		/// <summary> バイト配列の要素の検索 </summary>
		public static int IndexOf(this byte[] source, byte value)
		{
			return Array.IndexOf(source, value);
		}
		/// <summary> バイト配列から指定した範囲を取ってくる </summary>
		public static byte[] GetRange(this byte[] source, int startIndex, int endIndex)
		{
			// The end index is exclusive: start 2 and end 5 copy 3 bytes, and an end before the
			// start yields an empty array.
			int size = ((endIndex - startIndex) >= 0) ? (endIndex - startIndex) : 0;
			byte[] result = new byte[size];
			Buffer.BlockCopy(source, startIndex, result, 0, size);
			return result;
		}
		#endregion

		#region GUIネタ
		/// <summary> スレッドセーフにコントロールを操作するメソッド </summary>
		public static void InvokeIfRequired<T>(this T t, Action<T> action) where T : Control
		{
			if (t.InvokeRequired)
			{
				// Invoke blocks the calling thread until the UI thread has run the action.
				t.Invoke(new Action(() => action(t)));
			}
			else
			{
				action(t);
			}
		}
		#endregion
		#region その他ネタ
		/// <summary> 辞書のマージ </summary>
		public static void Merge<TKey, TValue>(this Dictionary<TKey, TValue> thisDictionary, Dictionary<TKey, TValue> dictionary)
		{
			foreach (TKey key in dictionary.Keys)
			{
				// Add throws on a key already present, so a shared key stops the merge with the
				// earlier keys already added.
				thisDictionary.Add(key, dictionary[key]);
			}
		}
		#endregion
	}
}
