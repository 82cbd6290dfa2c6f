/*
 * Creates a uniquely named folder under the temp path. For an INI file and three record files, it
 * writes sample data, reopens the file from disk with a new instance, and prints what was read
 * back. StkFile and TwfFile records go in as space-separated text lines, while LonFile records are
 * built as structs.
 */
using System;
using System.IO;
using TelveLor;
using TelveLor.IniFiles;
using TelveLor.StkFile;
using TelveLor.TwfFile;
using TelveLor.LonFile;

namespace TelveLor.Example
{
	/// <summary>
	/// Writes and reads back an INI file, a StkFile, a TwfFile and a LonFile in a new temp folder.
	/// </summary>
	public class Program
	{
		public static void Main()
		{
			string dir = Path.Combine(Path.GetTempPath(), "TelveLor-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);

			//INI 設定檔
			string iniName = Path.Combine(dir, "setup.ini");
			TIniFile ini = new TIniFile(iniName);
			ini.WriteString("Stock", "Name", "台積電");
			ini.WriteInteger("Stock", "Code", 2330);
			ini.WriteBool("Stock", "Watch", true);
			// Dispose comes before the second TIniFile so the written keys are on disk when it
			// reads them; the tests likewise read the file only after Dispose.
			ini.Dispose();
			ini = new TIniFile(iniName);
			Console.WriteLine("INI: {0} {1} {2}", ini.ReadString("Stock", "Name", ""),
				ini.ReadInteger("Stock", "Code", 0), ini.ReadBool("Stock", "Watch", false));

			//日線資料檔
			string stkName = Path.Combine(dir, "2330.stk");
			StkFile.StkFile stk = new StkFile.StkFile();
			// Each line carries 16 tokens, date first. The newer date is appended first, but
			// Append keeps records in date order, so the loop prints the older day first.
			stk.Append("20260105 600 612 598 610 601 35000 12000 2100000 609 610 25.1 1.8 2593000 0 0");
			stk.Append("20260102 590 601 588 600 592 30000 11000 1800000 599 600 24.7 1.9 2593000 0 0");
			stk.SaveToFile(stkName);
			stk = new StkFile.StkFile(stkName);
			Console.WriteLine("StkFile:");
			for (int i = 0; i < stk.Count; i++)
				Console.WriteLine(stk[i]);

			//持股資料檔
			string twfName = Path.Combine(dir, "2330.twf");
			TwfFile.TwfFile twf = new TwfFile.TwfFile();
			twf.Append("20260105 2593000 0.5 1.2 12000 31000 0 -3 1500");
			twf.Append("20260102 2593000 0.5 1.1 12000 29500 0 2 -800");
			twf.SaveToFile(twfName);
			twf = new TwfFile.TwfFile(twfName);
			Console.WriteLine("TwfFile:");
			for (int i = 0; i < twf.Count; i++)
				Console.WriteLine(twf[i]);

			//融資融券資料檔
			string lonName = Path.Combine(dir, "2330.lon");
			LonFile.LonFile lon = new LonFile.LonFile();
			uint [] dates = {20260105, 20260102};
			foreach (uint date in dates)
			{
				LonFileStruct data = new LonFileStruct();
				data.date = date;
				// The last two digits of the date scale the sample values, so a date ending in 05
				// gives 5000 and 1500; fields left unset keep their defaults.
				data.accommodationBuy = (int)(date % 100) * 1000;
				data.stockSell = (int)(date % 100) * 300;
				data.limitSymbol = Utl.Big5StringToBytes("停  ");
				lon.Append(data);
			}
			lon.SaveToFile(lonName);
			lon = new LonFile.LonFile(lonName);
			Console.WriteLine("LonFile:");
			for (int i = 0; i < lon.Count; i++)
				Console.WriteLine(lon[i]);
		}
	}
}
