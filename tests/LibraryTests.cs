/*
 * Checks the Big5 helpers in Utl, TIniFile reading and in-place writing, and the date-ordered
 * StkFile, TwfFile and LonFile lists, including record sizes, failure results and defaults. xUnit
 * builds a new instance for each test, so every test gets its own temp folder, and Dispose removes
 * it with everything in it.
 */
using System;
using System.Collections;
using System.IO;
using TelveLor;
using TelveLor.IniFiles;
using TelveLor.StkFile;
using TelveLor.TwfFile;
using TelveLor.LonFile;
using Xunit;

namespace TelveLor.Tests
{
	public class LibraryTests : IDisposable
	{
		private string dir;

		public LibraryTests()
		{
			this.dir = Path.Combine(Path.GetTempPath(), "TelveLorTests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(this.dir);
		}

		public void Dispose()
		{
			Directory.Delete(this.dir, true);
		}

		private string PathOf(string name)
		{
			return Path.Combine(this.dir, name);
		}

		/// <summary>
		/// The second token is open with .5 appended, so open 31 becomes 31.5, the value later
		/// checked as openCost.
		/// </summary>
		private static string StkLine(uint date, int open)
		{
			return date + " " + open + ".5 2.5 3.5 4.5 5.5 6 7 8 9.5 10.5 11.5 12.5 13 14 15";
		}

		[Fact]
		public void Big5TextRoundTripsAndFieldsParse()
		{
			// Each character takes two of the six expected bytes, and decoding them must give back
			// the same text.
			byte [] bytes = Utl.Big5StringToBytes("台積電");
			Assert.Equal(new byte [] {0xA5, 0x78, 0xBF, 0x6E, 0xB9, 0x71}, bytes);
			Assert.Equal("台積電", Utl.Big5BytesToString(bytes));

			// The character fills bytes 0 and 1 and two spaces follow, so bytes 2 to 6 hold "
			// 123" and bytes 8 to 10 hold "4.5"; the int parse accepts the leading blanks.
			byte [] record = Utl.Big5StringToBytes("台  123 4.5");
			Assert.Equal(123, Utl.Big5BytesToInt(record, 2, 5));
			Assert.Equal(4.5f, Utl.Big5BytesToFloat(record, 8, 3));

			ArrayList lines = new ArrayList();
			lines.Add("名稱=台積電");
			lines.Add("a = b=c");
			Assert.True(Utl.SaveToFile(this.PathOf("big5.txt"), lines));
			// SaveToFile ends every line, the last included, with a line feed.
			Assert.Equal(Utl.Big5StringToBytes("名稱=台積電\na = b=c\n"), File.ReadAllBytes(this.PathOf("big5.txt")));
			ArrayList back = new ArrayList();
			Assert.True(Utl.LoadFromFile(this.PathOf("big5.txt"), back));
			Assert.Equal(lines, back);
			// Names and Values split at the first '=' and trim, so "a = b=c" gives "a" and "b=c".
			Assert.Equal("a", Utl.Names((string)back[1]));
			Assert.Equal("b=c", Utl.Values((string)back[1]));
		}

		[Fact]
		public void IniFileReadsStoredValues()
		{
			File.WriteAllBytes(this.PathOf("read.ini"), Utl.Big5StringToBytes(
				"; preamble\n[Main]\n; comment\nName = 台積電\nCount=42\nHex=0x1F\nOn=1\nRate=2.5\nDay=2026-01-05\n"));
			TIniFile ini = new TIniFile(this.PathOf("read.ini"));
			// Section and key match regardless of case, spaces around '=' are dropped, and the ';'
			// lines do not disturb the lookup.
			Assert.Equal("台積電", ini.ReadString("MAIN", "name", ""));
			Assert.Equal(42, ini.ReadInteger("Main", "Count", 0));
			// The 0x prefix reads as hex, so 0x1F gives 31, and "1" reads as true.
			Assert.Equal(31, ini.ReadInteger("Main", "Hex", 0));
			Assert.True(ini.ReadBool("Main", "On", false));
			Assert.Equal(2.5, ini.ReadDouble("Main", "Rate", 0));
			Assert.Equal(2.5f, ini.ReadFloat("Main", "Rate", 0));
			Assert.Equal(new DateTime(2026, 1, 5), ini.ReadDateTime("Main", "Day", DateTime.MinValue));
		}

		[Fact]
		public void IniFileWritesKeysInPlace()
		{
			File.WriteAllText(this.PathOf("write.ini"), "; top\n[A]\n; note\nx=1\ny=2\n[B]\nz=3\n");
			TIniFile ini = new TIniFile(this.PathOf("write.ini"));
			// "a" and "X" match the existing x=1 in [A] and replace that line in place with the
			// new spelling. The new key w lands after y=2, at the end of [A] and before [B].
			ini.WriteString("a", "X", "台");
			ini.WriteInteger("A", "w", 5);
			// Section C does not exist, so it and its key are appended after the last line.
			ini.WriteBool("C", "on", true);
			ini.Dispose();

			ArrayList lines = new ArrayList();
			Utl.LoadFromFile(this.PathOf("write.ini"), lines);
			Assert.Equal(new object [] {"; top", "[A]", "; note", "X=台", "y=2", "w=5", "[B]", "z=3", "[C]", "on=1"}, lines.ToArray());
			ini = new TIniFile(this.PathOf("write.ini"));
			Assert.Equal("台", ini.ReadString("A", "x", ""));
			Assert.True(ini.ReadBool("C", "On", false));
		}

		[Fact]
		public void StkFileKeepsDateOrderAndRoundTrips()
		{
			StkFile.StkFile stk = new StkFile.StkFile();
			// Append returns the record's final index. An earlier date inserts at 0, and one in
			// between goes to 1. A repeated date replaces the stored record, so Count stays 3 and
			// openCost is 31.5 from the later line.
			Assert.Equal(0, stk.Append(StkLine(20260105, 10)));
			Assert.Equal(0, stk.Append(StkLine(20260101, 20)));
			Assert.Equal(1, stk.Append(StkLine(20260103, 30)));
			Assert.Equal(1, stk.Append(StkLine(20260103, 31)));
			Assert.Equal(3, stk.Count);
			Assert.Equal(31.5f, stk[1].openCost);
			Assert.Equal(20260105u, stk[2].date);
			Assert.Equal(1, stk.IndexOf(20260103));
			Assert.Equal(-1, stk.IndexOf(20260104));
			// IndexOf needs an exact date. IndexOfForward returns the last record dated strictly
			// before the given date, so a date between indexes 1 and 2 gives 1, and the first
			// record's own date gives -1.
			Assert.Equal(1, stk.IndexOfForward(20260104));
			Assert.Equal(-1, stk.IndexOfForward(20260101));

			Assert.True(stk.SaveToFile(this.PathOf("a.stk")));
			// Each StkFile record takes 64 bytes on disk.
			Assert.Equal(3 * 64, new FileInfo(this.PathOf("a.stk")).Length);
			StkFile.StkFile back = new StkFile.StkFile(this.PathOf("a.stk"));
			Assert.Equal(3, back.Count);
			for (int i = 0; i < 3; i++)
				Assert.Equal(stk[i].ToString(), back[i].ToString());

			// A list loaded from a path keeps it, so UpdateFile writes the fourth record back to
			// that same file.
			back.Append(StkLine(20260106, 40));
			Assert.True(back.UpdateFile());
			Assert.Equal(4, new StkFile.StkFile(this.PathOf("a.stk")).Count);
		}

		[Fact]
		public void TwfFileKeepsDateOrderAndRoundTrips()
		{
			TwfFile.TwfFile twf = new TwfFile.TwfFile();
			Assert.Equal(0, twf.Append("20260105 100 0.5 1.5 20 30 40 -3 50"));
			Assert.Equal(0, twf.Append("20260101 101 0.5 1.5 20 30 40 7 50"));
			Assert.Equal(1, twf.Append("20260103 102 0.5 1.5 20 30 40 8 50"));
			Assert.Equal(1, twf.Append("20260103 103 0.5 1.5 20 30 40 9 50"));
			Assert.Equal(3, twf.Count);
			Assert.Equal(103, twf[1].issueQuantity);
			Assert.Equal(2, twf.IndexOf(20260105));
			Assert.Equal(-1, twf.IndexOf(20260104));

			Assert.True(twf.SaveToFile(this.PathOf("a.twf")));
			// TwfFile records take 34 bytes each, and the negative changeCause survives the round
			// trip.
			Assert.Equal(3 * 34, new FileInfo(this.PathOf("a.twf")).Length);
			TwfFile.TwfFile back = new TwfFile.TwfFile(this.PathOf("a.twf"));
			Assert.Equal(3, back.Count);
			for (int i = 0; i < 3; i++)
				Assert.Equal(twf[i].ToString(), back[i].ToString());
			Assert.Equal(-3, back[2].changeCause);
		}

		[Fact]
		public void LonFileKeepsDateOrderAndRoundTrips()
		{
			LonFile.LonFile lon = new LonFile.LonFile();
			uint [] dates = {20260105, 20260101, 20260103};
			foreach (uint date in dates)
			{
				LonFileStruct data = new LonFileStruct();
				data.date = date;
				data.accommodationBuy = (int)(date % 100);
				data.stockLimit = 7;
				data.limitSymbol = Utl.Big5StringToBytes("停 *");
				data.otherSymbol = new byte [] {65, 0, 66, 0};
				data.reserve2 = -1;
				lon.Append(data);
			}
			Assert.Equal(20260101u, lon[0].date);
			Assert.Equal(20260105u, lon[2].date);
			Assert.Equal(1, lon.IndexOf(20260103));
			Assert.Equal(-1, lon.IndexOf(20260104));
			// The given date is at index 2, so the last record strictly before it, index 1, is
			// returned.
			Assert.Equal(1, lon.IndexOfForward(20260105));

			Assert.True(lon.SaveToFile(this.PathOf("a.lon")));
			Assert.Equal(3 * 64, new FileInfo(this.PathOf("a.lon")).Length);
			LonFile.LonFile back = new LonFile.LonFile();
			Assert.True(back.LoadFromFile(this.PathOf("a.lon")));
			Assert.Equal(3, back.Count);
			Assert.Equal(3, back[1].accommodationBuy);
			Assert.Equal(7, back[1].stockLimit);
			Assert.Equal(-1, back[1].reserve2);
			Assert.Equal(Utl.Big5StringToBytes("停 *"), back[1].limitSymbol);
			// Zero bytes written in otherSymbol read back as spaces.
			Assert.Equal(new byte [] {65, 32, 66, 32}, back[1].otherSymbol);
		}

		[Fact]
		public void FilesOfPartialRecordsAreRejected()
		{
			// 65 bytes is a multiple of neither 64 nor 34, so every loader returns false and adds
			// nothing.
			File.WriteAllBytes(this.PathOf("bad"), new byte [65]);
			StkFile.StkFile stk = new StkFile.StkFile();
			TwfFile.TwfFile twf = new TwfFile.TwfFile();
			LonFile.LonFile lon = new LonFile.LonFile();
			Assert.False(stk.LoadFromFile(this.PathOf("bad")));
			Assert.False(twf.LoadFromFile(this.PathOf("bad")));
			Assert.False(lon.LoadFromFile(this.PathOf("bad")));
			Assert.Equal(0, stk.Count + twf.Count + lon.Count);
		}

		[Fact]
		public void TextLinesWithWrongTokenCountGiveMinusOne()
		{
			StkFile.StkFile stk = new StkFile.StkFile();
			TwfFile.TwfFile twf = new TwfFile.TwfFile();
			// StkFile needs exactly 16 tokens and TwfFile exactly 9; one fewer or one more gives
			// -1 and adds nothing.
			Assert.Equal(-1, stk.Append("20260104 1 2 3 4 5 6 7 8 9 10 11 12 13 14"));
			Assert.Equal(-1, stk.Append("20260104 1 2 3 4 5 6 7 8 9 10 11 12 13 14 15 16"));
			Assert.Equal(-1, twf.Append("20260301 1 2 3 4 5 6 7"));
			Assert.Equal(-1, twf.Append("20260301 1 2 3 4 5 6 7 8 9"));
			Assert.Equal(0, stk.Count + twf.Count);
		}

		[Fact]
		public void IniMissingOrUnparsableValuesGiveDefault()
		{
			// abc is not a number and 0x has no digits, so typed reads return the default, as do a
			// missing key and a key found only in another section.
			File.WriteAllText(this.PathOf("bad.ini"), "[Main]\nCount=abc\nHex=0x\n");
			TIniFile ini = new TIniFile(this.PathOf("bad.ini"));
			Assert.Equal("d", ini.ReadString("Main", "None", "d"));
			Assert.Equal("d", ini.ReadString("Other", "Count", "d"));
			Assert.Equal(5, ini.ReadInteger("Main", "Count", 5));
			Assert.Equal(5, ini.ReadInteger("Main", "Hex", 5));
			Assert.Equal(1.5, ini.ReadDouble("Main", "Count", 1.5));
			Assert.Equal(DateTime.MinValue, ini.ReadDateTime("Main", "Count", DateTime.MinValue));
		}

		[Fact]
		public void EmptyListsAreNotSaved()
		{
			File.WriteAllBytes(this.PathOf("keep"), new byte [] {1, 2, 3});
			// SaveToFile on an empty list returns false and leaves the existing file's bytes
			// unchanged.
			Assert.False(new StkFile.StkFile().SaveToFile(this.PathOf("keep")));
			Assert.False(new TwfFile.TwfFile().SaveToFile(this.PathOf("keep")));
			Assert.False(new LonFile.LonFile().SaveToFile(this.PathOf("keep")));
			Assert.Equal(new byte [] {1, 2, 3}, File.ReadAllBytes(this.PathOf("keep")));
		}

		[Fact]
		public void BlankBig5NumberFieldsGiveZero()
		{
			byte [] blank = Utl.Big5StringToBytes("    ");
			// An all-blank field parses as 0; the one-argument overload reads the whole array.
			Assert.Equal(0, Utl.Big5BytesToInt(blank));
			Assert.Equal(0f, Utl.Big5BytesToFloat(blank, 1, 2));
		}
	}
}
