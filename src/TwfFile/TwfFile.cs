/*
 * Reads, edits and writes a binary file of fixed 34-byte records. TwfFileStruct is one record, and
 * TwfFile holds the records in an ArrayList. Append keeps them in ascending date order and
 * replaces any record with an equal date. LoadFromFile reads records in file order, and SaveToFile
 * or UpdateFile writes them back in list order.
 */
using System;
using System.IO;
using System.Collections;

namespace TelveLor.TwfFile
{
	public class TwfFileStruct
	{
		/// <summary>
		/// Eight 4-byte fields and one 2-byte short give 8 × 4 + 2 = 34 bytes per record.
		/// </summary>
		public static readonly int recordSize = 34;
		public static readonly int fieldCount = 9;
		public uint date; //取得日期
		public int issueQuantity; //發行張數
		public float acceptableRatio; //可轉換股數佔發行股數比率
		public float ownRatio; //自營商持有股數佔發行股數比率
		public int acceptableQuantity; //可轉換股數
		public int ownQuantity; //自營商持有股數
		public int reserve1; //保留欄位
		/// <summary>
		/// Stored as 2 bytes between reserve1 and buySellExceed, which therefore starts at byte
		/// offset 30 of each record.
		/// </summary>
		public short changeCause; //增減股數原因
		public int buySellExceed; //買賣超股數(買-賣)
		public TwfFileStruct()
		{
			this.date = 0;
			this.issueQuantity = 0;
			this.acceptableRatio = 0f;
			this.ownRatio = 0f;
			this.acceptableQuantity = 0;
			this.ownQuantity = 0;
			this.reserve1 = 0;
			this.changeCause = 0;
			this.buySellExceed = 0;
		}
		public override string ToString()
		{
			// Right-aligns each value in 10 characters and shows the two ratios with two decimals.
			return string.Format("{0,10}{1,10}{2,10:0.00}{3,10:0.00}{4,10}{5,10}{6,10}{7,10}{8,10}",
				this.date , this.issueQuantity , this.acceptableRatio , this.ownRatio , this.acceptableQuantity , 
				this.ownQuantity , this.reserve1 , this.changeCause , this.buySellExceed );
		}
	}

	public class TwfFile
	{
		private string		fileName;
		/// <summary>
		/// In date order only for records added through Append; a load keeps the order found in the
		/// file.
		/// </summary>
		private ArrayList	twfArray;

		public TwfFile()
		{
			this.twfArray = new ArrayList();
			this.fileName = "";
		}
		public TwfFile(string FileName)
		{
			this.twfArray = new ArrayList();
			this.fileName = FileName.Trim();
			this.LoadFromFile(this.fileName);
		}

		public int Count
		{
			get { return this.twfArray.Count; }
		}

		public TwfFileStruct this[int index]
		{ 
			get { return ((TwfFileStruct)this.twfArray[index]) ; }
		}

		public int Append( TwfFileStruct SourceData )
		{
			TwfFileStruct tempData;

			//是否比最後的一個年月大?
			if ( this.twfArray.Count==0)
				return this.twfArray.Add( SourceData );

			// A date newer than the last record is appended directly; otherwise the loop below
			// finds its slot.
			tempData = (TwfFileStruct)this.twfArray[this.twfArray.Count-1];
			if (SourceData.date > tempData.date)
				return this.twfArray.Add( SourceData );

			// Walking back from the end, an equal date replaces that record and returns its index;
			// otherwise the record lands right after the first older one. With dates 10, 20, 30,
			// adding 15 inserts at index 1, and adding 5 reaches the Insert at 0.
			for (int i=this.twfArray.Count-1;i>=0;i--)
			{
				tempData = (TwfFileStruct)this.twfArray[i];
				if (SourceData.date == tempData.date)
				{
					this.twfArray[i] = SourceData;
					return i;
				}
				if (SourceData.date > tempData.date)
				{
					this.twfArray.Insert(i+1,SourceData);
					return i+1;
				}
			}
			this.twfArray.Insert(0,SourceData);
			return 0;
		}

		public int Append( string SourceData )
		{
			char [] splitChar = {' '};
			return Append( SourceData , splitChar );
		}
		
		/// <summary>
		/// A line needs exactly 9 tokens. Fewer or more gives -1. The token at position 7
		/// must fit in a short, or Convert throws.
		/// </summary>
		public int Append( string SourceData , char [] SplitChar )
		{
			int tempCount;
			TwfFileStruct tempData = new TwfFileStruct();
			string [] source = SourceData.Split(SplitChar);
			// Sized to the raw token count, so surplus non-empty tokens still fit and reach the
			// count check.
			string [] s = new string [source.Length];

			tempCount=0;
			foreach (string tempString in source)
			{ 
				if (tempString.Trim()=="")
					continue;
				s[tempCount++] = tempString.Trim();
			}

			if ( tempCount != TwfFileStruct.fieldCount)
					return -1;

			
			// Token order is the same field order used on disk.
			tempData.date = System.Convert.ToUInt32( s[0] );
			tempData.issueQuantity = System.Convert.ToInt32( s[1] );
			tempData.acceptableRatio = System.Convert.ToSingle( s[2] );
			tempData.ownRatio = System.Convert.ToSingle( s[3] );
			tempData.acceptableQuantity = System.Convert.ToInt32( s[4] );
			tempData.ownQuantity = System.Convert.ToInt32( s[5] );
			tempData.reserve1 = System.Convert.ToInt32( s[6] );
			tempData.changeCause = System.Convert.ToInt16( s[7] );
			tempData.buySellExceed = System.Convert.ToInt32( s[8] );

			return this.Append(tempData);
		}

		public int IndexOf( uint date )
		{
			TwfFileStruct tempData;

			// Searches from the newest end and gives -1 when the date is absent.
			for (int i=this.twfArray.Count-1;i>=0;i--)
			{
				tempData = (TwfFileStruct)this.twfArray[i];
				if (tempData.date == date)
					return i;
			}
			return -1;
		}

		public bool LoadFromFile(string FileName)
		{
			// Cleared and renamed before any check, so a failed load leaves an empty list under
			// the new name.
			this.twfArray.Clear();
			this.fileName = FileName.Trim();
			if ( this.fileName.Length==0 || !System.IO.File.Exists(this.fileName) )
				return false;

			try
			{
				using System.IO.FileStream fs=new System.IO.FileStream ( this.fileName , System.IO.FileMode.Open , FileAccess.Read ); 
				// For example, 68 bytes holds two records, while 70 bytes is rejected.
				if ( fs.Length%TwfFileStruct.recordSize != 0 )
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
				int tempCnt = (int)( memStream.Length / TwfFileStruct.recordSize );

				for (int i=0;i<tempCnt;i++)
				{
					TwfFileStruct tempData = new TwfFileStruct();
					// Read order must match SaveToFile's write order, including the 2-byte
					// changeCause before buySellExceed; BinaryReader decodes little-endian.
					tempData.date = reader.ReadUInt32();
					tempData.issueQuantity = reader.ReadInt32();
					tempData.acceptableRatio = reader.ReadSingle();
					tempData.ownRatio = reader.ReadSingle();
					tempData.acceptableQuantity = reader.ReadInt32();
					tempData.ownQuantity = reader.ReadInt32();
					tempData.reserve1 = reader.ReadInt32();
					tempData.changeCause = reader.ReadInt16();
					tempData.buySellExceed = reader.ReadInt32();

					this.twfArray.Add( tempData );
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
			// An empty list or blank name returns false without opening the file, so no existing
			// file is replaced by an empty one.
			if ( this.twfArray.Count==0 || FileName.Trim().Length==0 )
				return false;

			int i;

			System.IO.MemoryStream memStream =new System.IO.MemoryStream();
			System.IO.BinaryWriter writer = new System.IO.BinaryWriter ( memStream , System.Text.Encoding.GetEncoding(950) );

			//write the data to memory
			for (i=0;i<this.twfArray.Count;i++)
			{
				TwfFileStruct tempData = (TwfFileStruct)this.twfArray[i];
				
				writer.Write( tempData.date );
				writer.Write( tempData.issueQuantity );
				writer.Write( tempData.acceptableRatio );
				writer.Write( tempData.ownRatio );
				writer.Write( tempData.acceptableQuantity );
				writer.Write( tempData.ownQuantity );
				writer.Write( tempData.reserve1 );
				writer.Write( tempData.changeCause );
				writer.Write( tempData.buySellExceed );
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
			// Saves under the name from the constructor or the last LoadFromFile; that name is
			// empty after the parameterless constructor, which makes the save return false.
			return this.SaveToFile(this.fileName);
		}
	}
}
