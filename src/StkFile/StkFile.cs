/*
 * Reads, edits and writes a binary file of fixed 64-byte daily price records. StkFileStruct is one
 * record, and StkFile keeps records in an ArrayList. Append keeps that list in ascending date
 * order, LoadFromFile fills it in file order, and SaveToFile or UpdateFile writes it back in list
 * order. Text lines enter through the string Append overloads, which parse tokens into a record
 * and pass it to the record Append.
 */
using System;
using System.IO;
using System.Collections;

namespace TelveLor.StkFile
{
	public class StkFileStruct
	{
		/// <summary>
		/// One uint, nine floats and six ints, all 4 bytes, give 16 × 4 = 64 bytes per record on
		/// disk.
		/// </summary>
		public static readonly int recordSize = 64;
		public static readonly int fieldCount = 16;
		public uint date; //交易日
		public float openCost; //開盤價
		public float highCost; //最高價
		public float lowCost; //最低價
		public float closeCost; //收盤價
		public float openReferCost; //開盤參考價
		public int dealQuantity; //成交張數
		public int dealCount; //成交筆數
		public int dealSum; //成交金額
		public float lastBuy; //最後揭示買價
		public float lastVender; //最後揭示賣價
		public float epsRatio; //本益比
		public float avgProfit; //平均殖利率
		public int issueQuantity; //發行張數
		public int reserve1; //保留欄位
		public int reserve2; //保留欄位
		
		public StkFileStruct()
		{
			this.date = 0;
			this.openCost = 0f;
			this.highCost = 0f;
			this.lowCost = 0f;
			this.closeCost = 0f;
			this.openReferCost = 0f;
			this.dealQuantity = 0;
			this.dealCount = 0;
			this.dealSum = 0;
			this.lastBuy = 0f;
			this.lastVender = 0f;
			this.epsRatio = 0f;
			this.avgProfit = 0f;
			this.issueQuantity = 0;
			this.reserve1 = 0;
			this.reserve2 = 0;
		}

		public override string ToString()
		{
			// Right-aligns each value in 10 characters and shows floats with two decimals, e.g.
			// 12.5 becomes "     12.50".
			return string.Format("{0,10}{1,10:0.00}{2,10:0.00}{3,10:0.00}{4,10:0.00}{5,10:0.00}{6,10}{7,10}{8,10}{9,10:0.00}{10,10:0.00}{11,10:0.00}{12,10:0.00}{13,10}{14,10}{15,10}",
				this.date , this.openCost , this.highCost , this.lowCost , this.closeCost , this.openReferCost , this.dealQuantity , this.dealCount , this.dealSum , this.lastBuy ,
				this.lastVender ,this.epsRatio , this.avgProfit , this.issueQuantity , this.reserve1 , this.reserve2 );

		}
	}

	public class StkFile
	{
		private string			fileName;
		/// <summary>
		/// In ascending date order only while records arrive through Append; a load keeps the order
		/// found in the file.
		/// </summary>
		private ArrayList		stkArray;

		public StkFile()
		{
			this.stkArray = new ArrayList();
			this.fileName = "";
		}
		public StkFile(string FileName)
		{
			this.stkArray = new ArrayList();
			this.fileName = FileName.Trim();
			this.LoadFromFile(this.fileName);
		}

		public int Count
		{
			get { return this.stkArray.Count; }
		}

		public StkFileStruct this[int index]
		{ 
			get { return ((StkFileStruct)this.stkArray[index]) ; }
		}

		public int Append( StkFileStruct SourceData )
		{
			StkFileStruct tempData;

			//是否比最後的一個年月大?
			if ( this.stkArray.Count==0)
				return this.stkArray.Add( SourceData );

			// An empty list was handled above; a date newer than the last record goes straight to
			// the end, which keeps in-order input to one comparison.
			tempData = (StkFileStruct)this.stkArray[this.stkArray.Count-1];
			if (SourceData.date > tempData.date)
				return this.stkArray.Add( SourceData );


			// Walks back from the end: an equal date replaces that record, otherwise the new one
			// goes right after the first older record. With dates 100, 200, 300, appending 250
			// inserts at index 2, appending 200 replaces index 1, and appending 50 falls through
			// to index 0. The return value is the record's final index.
			for (int i=this.stkArray.Count-1;i>=0;i--)
			{
				tempData = (StkFileStruct)this.stkArray[i];
				if (SourceData.date == tempData.date)
				{
					this.stkArray[i] = SourceData;
					return i;
				}
				if (SourceData.date > tempData.date)
				{
					this.stkArray.Insert(i+1,SourceData);
					return i+1;
				}
			}
			this.stkArray.Insert(0,SourceData);
			return 0;
		}

		public int Append( string SourceData )
		{
			char [] splitChar = {' '};
			// Runs of spaces only add empty tokens, which the next overload skips.
			return Append( SourceData , splitChar );
		}
		
		/// <summary>
		/// Empty tokens from repeated separators are skipped. A line with the wrong number of
		/// tokens returns -1. Bad numbers throw from Convert.
		/// </summary>
		public int Append( string SourceData , char [] SplitChar )
		{
			int tempCount;
			StkFileStruct tempData = new StkFileStruct();
			string [] source = SourceData.Split(SplitChar);
			// Sized to the raw token count, so a line with more than 16 non-empty tokens still
			// fits and is then rejected by the count check.
			string [] s = new string [source.Length];

			tempCount=0;
			foreach (string tempString in source)
			{ 
				if (tempString.Trim()=="")
					continue;
				s[tempCount++] = tempString.Trim();
			}

			if ( tempCount != StkFileStruct.fieldCount)
					return -1;

			// Tokens map to fields in declaration order, the same order LoadFromFile reads and
			// SaveToFile writes.
			tempData.date = System.Convert.ToUInt32( s[0] );
			tempData.openCost = System.Convert.ToSingle( s[1] );
			tempData.highCost = System.Convert.ToSingle( s[2] );
			tempData.lowCost = System.Convert.ToSingle( s[3] );
			tempData.closeCost = System.Convert.ToSingle( s[4] );
			tempData.openReferCost = System.Convert.ToSingle( s[5] );
			tempData.dealQuantity = System.Convert.ToInt32( s[6] );
			tempData.dealCount = System.Convert.ToInt32( s[7] );
			tempData.dealSum = System.Convert.ToInt32( s[8] );
			tempData.lastBuy = System.Convert.ToSingle( s[9] );
			tempData.lastVender = System.Convert.ToSingle( s[10] );
			tempData.epsRatio = System.Convert.ToSingle( s[11] );
			tempData.avgProfit = System.Convert.ToSingle( s[12] );
			tempData.issueQuantity = System.Convert.ToInt32( s[13] );
			tempData.reserve1 = System.Convert.ToInt32( s[14] );
			tempData.reserve2 = System.Convert.ToInt32( s[15] );

			return this.Append(tempData);
		}

		public int IndexOf( uint date )
		{
			StkFileStruct tempData;

			// Scans from the newest end and returns -1 when no record has that date.
			for (int i=this.stkArray.Count-1;i>=0;i--)
			{
				tempData = (StkFileStruct)this.stkArray[i];
				if (tempData.date == date)
					return i;
			}
			return -1;
		}

		public int IndexOfForward( uint date )
		{
			StkFileStruct tempData;

			// Gives the last index whose date is strictly earlier than the argument, which on
			// date-ordered data is the nearest earlier record. With dates 100, 200, 300, 250 gives
			// 1, 400 gives 2 and 100 gives -1.
			for (int i=this.stkArray.Count-1;i>=0;i--)
			{
				tempData = (StkFileStruct)this.stkArray[i];
				if (tempData.date < date)
					return i;
			}
			return -1;
		}

		public bool LoadFromFile(string FileName)
		{
			// The list is cleared and the name stored before any check, so a failed load leaves an
			// empty list bound to the new name.
			this.stkArray.Clear();
			this.fileName = FileName.Trim();
			if ( this.fileName.Length==0 || !System.IO.File.Exists(this.fileName) )
				return false;

			try
			{
				using System.IO.FileStream fs=new System.IO.FileStream ( this.fileName , System.IO.FileMode.Open , FileAccess.Read ); 
				// A length that is not a whole number of records, such as 130 bytes, is rejected;
				// 128 bytes reads as two records.
				if ( fs.Length%StkFileStruct.recordSize != 0 )
				{
					fs.Close();
					return false;
				}
				byte [] fileBuffer = new byte [fs.Length];
				fs.Read( fileBuffer,0,fileBuffer.Length);
				fs.Close();

				System.IO.MemoryStream memStream = new System.IO.MemoryStream(fileBuffer);
				//將讀取處置於開頭
				memStream.Position = 0;

				//將 memStream 結合至 reader
				System.IO.BinaryReader reader=new System.IO.BinaryReader ( memStream , System.Text.Encoding.GetEncoding(950) ); 

				//get the record count	
				int tempCnt = (int)( memStream.Length/StkFileStruct.recordSize );

				for (int i=0;i<tempCnt;i++)
				{
					StkFileStruct tempData = new StkFileStruct();
					// BinaryReader decodes little-endian values in this exact field order, which
					// must match the write order in SaveToFile.
					tempData.date = reader.ReadUInt32();
					tempData.openCost = reader.ReadSingle();
					tempData.highCost = reader.ReadSingle();
					tempData.lowCost = reader.ReadSingle();
					tempData.closeCost = reader.ReadSingle();
					tempData.openReferCost = reader.ReadSingle();
					tempData.dealQuantity = reader.ReadInt32();
					tempData.dealCount = reader.ReadInt32();
					tempData.dealSum = reader.ReadInt32();
					tempData.lastBuy = reader.ReadSingle();
					tempData.lastVender = reader.ReadSingle();
					tempData.epsRatio = reader.ReadSingle();
					tempData.avgProfit = reader.ReadSingle();
					tempData.issueQuantity = reader.ReadInt32();
					tempData.reserve1 = reader.ReadInt32();
					tempData.reserve2 = reader.ReadInt32();

					this.stkArray.Add( tempData );
				}
				reader.Close();
				memStream.Close();
				return true;
			}
			catch(System.Exception)
			{
				return false;
			}
        
		}

		public bool SaveToFile(string FileName)
		{
			// An empty list or blank name returns false before touching the disk, so an existing
			// file is never replaced by one with zero records.
			if ( this.stkArray.Count==0 || FileName.Trim().Length==0 )
				return false;

			int i;

			System.IO.MemoryStream memStream =new System.IO.MemoryStream();
			System.IO.BinaryWriter writer = new System.IO.BinaryWriter ( memStream , System.Text.Encoding.GetEncoding(950) );

			//write the data to memory
			for (i=0;i<this.stkArray.Count;i++)
			{
				StkFileStruct tempData = (StkFileStruct)this.stkArray[i];
				
				writer.Write( tempData.date );
				writer.Write( tempData.openCost );
				writer.Write( tempData.highCost );
				writer.Write( tempData.lowCost );
				writer.Write( tempData.closeCost );
				writer.Write( tempData.openReferCost );
				writer.Write( tempData.dealQuantity );
				writer.Write( tempData.dealCount );
				writer.Write( tempData.dealSum );
				writer.Write( tempData.lastBuy );
				writer.Write( tempData.lastVender );
				writer.Write( tempData.epsRatio );
				writer.Write( tempData.avgProfit );
				writer.Write( tempData.issueQuantity );
				writer.Write( tempData.reserve1 );
				writer.Write( tempData.reserve2 );
			}

			// Records are serialized to memory first; FileMode.Create then replaces any existing
			// file, and a failure opening or writing it returns false.
			try
			{
				//declare a file strean
				using System.IO.FileStream fs=new System.IO.FileStream ( FileName.Trim() , System.IO.FileMode.Create );
				//將記憶體讀入檔案
				memStream.WriteTo( fs );
				//關閉檔案
				fs.Close();
				writer.Close();
				memStream.Close();
				return true;
			}
			catch(System.Exception)
			{
				return false;
			}
		}

		public bool UpdateFile()
		{
			// Uses the name from the constructor or the last LoadFromFile; after the parameterless
			// constructor it is empty, and the save returns false.
			return this.SaveToFile(this.fileName);
		}
	}
}
