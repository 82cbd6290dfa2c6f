/*
 * Provides code page 950 text helpers: byte-to-string and byte-to-number conversion, loading and
 * saving whole files as lines, and the name=value splitting that TIniFile uses to find and rebuild
 * its entries.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace TelveLor
{
	public class Utl
	{
		#region Utl-內部函數
		/// <summary>
		/// Runs once when the library is loaded, before any class of it asks for code page 950,
		/// which .NET serves only through the registered code pages provider.
		/// </summary>
		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void RegisterCodePages()
		{
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
		}
		public static int Big5BytesToInt( byte [] bytes )
		{
			// Surrounding whitespace is trimmed first; blank input gives 0, and other non-numeric
			// text throws from Convert.
			string tempString =Big5BytesToString(bytes).Trim();
			if ( tempString.Length==0)
				return 0;
			return System.Convert.ToInt32(tempString);
		}
		public static int Big5BytesToInt( byte [] bytes , int index , int count )
		{
			string tempString =Big5BytesToString(bytes,index,count).Trim();
			if ( tempString.Length==0)
				return 0;
			return System.Convert.ToInt32(tempString);
		}
		public static float Big5BytesToFloat( byte [] bytes )
		{
			string tempString =Big5BytesToString(bytes).Trim();
			if ( tempString.Length==0)
				return 0;
			return System.Convert.ToSingle(tempString);
		}
		public static float Big5BytesToFloat( byte [] bytes , int index , int count )
		{
			string tempString =Big5BytesToString(bytes,index,count).Trim();
			if ( tempString.Length==0)
				return 0;
			return System.Convert.ToSingle(tempString);
		}
		public static string Big5BytesToString( byte [] bytes )
		{
			// Decodes the whole array; the overload below decodes only count bytes starting at
			// index.
			return new string (System.Text.Encoding.GetEncoding(950).GetChars( bytes ));
		}
		public static string Big5BytesToString( byte [] bytes , int index , int count )
		{
			return new string (System.Text.Encoding.GetEncoding(950).GetChars( bytes,index,count ));
		}
		public static byte [] Big5StringToBytes( string Big5String )
		{
			return System.Text.Encoding.GetEncoding(950).GetBytes( Big5String.ToCharArray() );
		}
		public static bool LoadFromFile(string FileName , ArrayList TargetList)
		{
			// The list is cleared first, so a blank name or missing file leaves it empty and
			// returns false.
			TargetList.Clear();
			string tempStr;
			string tempFileName=FileName.Trim();
			if (tempFileName.Length==0 || !File.Exists(tempFileName))
				return false;
			try
			{
				using StreamReader sr=new StreamReader(tempFileName , System.Text.Encoding.GetEncoding(950));	
				// ReadLine strips line endings, so each entry is one line without its terminator.
				while ((tempStr=sr.ReadLine()) != null)
					TargetList.Add(tempStr);
				sr.Close();
				return true;
			}
			catch(Exception)
			{
				return false;
			}
		}
		public static bool SaveToFile(string FileName , ArrayList SourceList)
		{
			string tempFileName=FileName.Trim();
			// The file is overwritten, not appended to; each entry becomes one line, and any
			// failure returns false.
			try
			{
				using StreamWriter sw=new StreamWriter(tempFileName , false , System.Text.Encoding.GetEncoding(950));	
				for (int i=0;i<SourceList.Count;i++)
					sw.WriteLine( (string)SourceList[i]);
				sw.Close();
				return true;
			}
			catch(Exception)
			{
				return false;
			}
		}
		/// <summary>
		/// 取得 name=value 左邊的 name 值
		/// </summary>
		/// <param name="SourceString"></param>
		/// <returns></returns>
		public static string Names(string SourceString)
		{
			int tempInt;

			// Splits at the first '='; an '=' at position 0, or none at all, gives "". For " a =
			// b=c", Names gives "a" and Values gives "b=c".
			if ( (tempInt=SourceString.IndexOf("="))>0 )
			{
				return SourceString.Substring(0,tempInt).Trim();
			}
			return "";
		}
		public static string Values(string SourceString)
		{
			int tempInt;

			if ( (tempInt=SourceString.IndexOf("="))>0 )
			{
				// Takes everything after the first '=' and trims it, so "k=" gives "" just like a
				// line with no '='.
				return SourceString.Substring(tempInt+1,SourceString.Length-tempInt-1).Trim();
			}
			return "";
		}
		#endregion
	}
}
