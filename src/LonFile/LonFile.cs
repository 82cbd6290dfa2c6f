/*
 * Keeps the records of a fixed-layout binary file in memory as LonFileStruct items and reads and
 * writes that file. LoadFromFile reads the whole file into a buffer, rejects it unless its length
 * is a whole number of records, and decodes each record field by field; SaveToFile encodes the
 * fields in the same order and writes them in one pass. Append keeps the list ascending by date,
 * provided it already is, replacing any record with an equal date. IndexOf and IndexOfForward
 * search from the end of the list. The stored file name links loading to UpdateFile.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
namespace TelveLor.LonFile
{
	/// <summary>
	/// 借券股票額度表資料檔, LonFile 的摘要描述。
	/// </summary>
    public class LonFile
    {
        /// <summary>
        /// Set, trimmed, by the file constructor and by every LoadFromFile call, even one that
        /// returns false; UpdateFile writes back to this path.
        /// </summary>
        private String fileName;
        /// <summary>
        /// Holds LonFileStruct items; lookups assume ascending date order, which Append keeps but
        /// LoadFromFile takes from the file as it is.
        /// </summary>
        private ArrayList lonArray;
        /// <summary>
        /// 建構子。
        /// </summary>
        public LonFile()
        {
            lonArray = new ArrayList();
            fileName = "";
        }

        /// <summary>
        /// 建構子。
        /// </summary>
        /// <remarks>
        /// 由指定檔案路徑與檔名建立物件並讀取檔案内容。
        /// </remarks>
        /// <param name="FileName">借券股票額度表資料檔路徑與檔名</param>
        public LonFile(string FileName)
        {
            lonArray = new ArrayList();
            // The result of the load is ignored, so a missing or malformed file yields an empty
            // object; check Count afterwards.
            fileName = FileName.Trim();
            LoadFromFile(fileName);
        }
        /// <summary>
        /// 取得資料筆數。
        /// </summary>
        public int Count
        {
            get { return lonArray.Count; }
        }
        /// <summary>
        /// 透過索引讀取結構指標。
        /// </summary>
        public LonFileStruct this[int index]
        {
            // An index outside 0..Count-1 makes the ArrayList throw.
            get	{ return (LonFileStruct)lonArray[index]; }
        }
        /// <summary>
        /// 新增一筆資料至陣列中。
        /// </summary>
        /// <param name="SourceData">借券股票額度表資料檔結構陣列</param>
        /// <returns>所新增資料在陣列中的索引值</returns>
        public int Append(LonFileStruct SourceData)
        {
            if (lonArray.Count == 0)
                return lonArray.Add(SourceData);
            else
            {
                LonFileStruct MyData = (LonFileStruct)lonArray[lonArray.Count - 1];
                // Fast path for the usual case of a date newer than the last one, which needs no
                // search.
                if (SourceData.date > MyData.date)
                    return lonArray.Add(SourceData);
                else
                {
                    // Walks back from the end to find where the date belongs. With dates
                    // [10,20,30]: 20 replaces index 1 and returns 1; 15 stops at 10 and is
                    // inserted at index 1; 5 finds no smaller date and falls through to index 0.
                    for (int i = lonArray.Count-1; i >= 0; i--)
                    {
                        MyData =(LonFileStruct)lonArray[i];
                        if (SourceData.date == MyData.date)
                        {
                            lonArray[i] = SourceData;
                            return i;
                        }
                        else if (SourceData.date > MyData.date)
                        {
                            lonArray.Insert(i + 1, SourceData);
                            return i + 1;
                        }
                    }
                    lonArray.Insert(0, SourceData);
                    return 0;
                }
            }
        }
        /// <summary>
        /// 取得指定申報日在陣列中的索引值。
        /// </summary>
        /// <param name="date">申報日</param>
        /// <returns> 所查詢結果在陣列中的索引值，找不到則回傳-1</returns>
        public int IndexOf(uint date)
        {
            LonFileStruct MyData;
            // Linear scan from the end; if dates repeat, the last match is returned, and when
            // nothing matches the loop leaves i at -1.
            int i = lonArray.Count - 1;			
            while(i >= 0)
            {
                MyData = (LonFileStruct)lonArray[i];
                if(MyData.date == date)
                    break;
                i--;
            }
            return i;
        }
        /// <summary>
        /// 取得指定日期之前最近一日在陣列中的索引值。
        /// </summary>
        /// <param name="date">申報日</param>
        /// <returns> 所查詢結果在陣列中的索引值，找不到則回傳-1</returns>
        public int IndexOfForward(uint date)
        {
            LonFileStruct MyData;
            // Returns the last index whose date is strictly smaller, which on an ascending list is
            // the nearest earlier date. With dates [10,20,30], 25 gives 1, 30 gives 1, and 10
            // gives -1.
            int i = lonArray.Count - 1;			
            while(i >= 0)
            {
                MyData = (LonFileStruct)lonArray[i];
                if(MyData.date < date)
                    return i;
                i--;
            }
            return -1;
        }	
        /// <summary>
        /// 讀取檔案内容至陣列中。
        /// </summary>
        /// <param name="FileName">借券股票額度表資料檔</param>
        public bool LoadFromFile(string FileName)
        {
            // Clearing comes before any check, so every failed load leaves the list empty.
            lonArray.Clear();
            fileName = FileName.Trim();
            if (fileName.Length == 0)
                return false;
            if (File.Exists(fileName)==false)
                return false;
            try
            {
                using FileStream stream =new FileStream(fileName, FileMode.Open, FileAccess.Read);
                // A file with a partial trailing record is rejected as a whole rather than read up
                // to the last full record.
                if (stream.Length % LonFileStruct.recordSize != 0)
                {
                    stream.Close();
                    return false;
                }
                byte[] readBuffer = new byte[stream.Length];
                stream.Read(readBuffer, 0, readBuffer.Length);
                stream.Close();
                MemoryStream lonFileStream = new MemoryStream(readBuffer); 
                lonFileStream.Position =0;
                // The encoding does not affect the reads below, which are all numeric or raw byte
                // reads.
                BinaryReader reader = new BinaryReader(lonFileStream, System.Text.Encoding.GetEncoding(950));
                int count = (int)(lonFileStream.Length / LonFileStruct.recordSize);
                for (int i = 0; i < count; i++)
                {
                    LonFileStruct myData = new LonFileStruct();
                    // The reads consume 64 bytes per record in little-endian order; this order and
                    // these widths must stay identical to the writes in SaveToFile.
                    myData.date = reader.ReadUInt32();          //申報日
                    myData.accommodationBuy = reader.ReadInt32();  //借劵賣出委託借入股票面額
                    myData.accommodationSell = reader.ReadInt32(); //借劵買入委託出借股票面額
                    myData.accommodationAcquit = reader.ReadInt32();//本日償還股票面額
                    myData.accommodationBalance = reader.ReadInt32();//借劵賣出委託交易後股票餘額
                    myData.accommodationLimit = reader.ReadInt32(); //本日披露之庫存借入股數上限
                    myData.stockSell = reader.ReadInt32();       //本日賣出股票面額
                    myData.stockBuy = reader.ReadInt32();        //本日買入股票面額
                    myData.stockAcquit = reader.ReadInt32();     //本日償還股票面額
                    myData.stockBalance = reader.ReadInt32();    //普通賣出交易後股票餘額
                    myData.stockLimit = reader.ReadInt32();      //本日揭露之股票賣出昨日餘額上限
                    myData.limitSymbol = reader.ReadBytes(4); //股票額度控制符號
                    myData.meltdownQuantity = reader.ReadInt32(); //漲跌停委託數量
                    // Zero bytes in this field become spaces (32) after reading; limitSymbol keeps
                    // its bytes unchanged.
                    myData.otherSymbol = reader.ReadBytes(4);
                    //將0換成空白
                    for(int j=0;j<myData.otherSymbol.Length;j++)
                        if (myData.otherSymbol[j]==0)
                            myData.otherSymbol[j]=32;
                    myData.reserve1 = reader.ReadInt32();        //保留欄位
                    myData.reserve2 = reader.ReadInt32();        //保留欄位
                    this.lonArray.Add(myData);
                }
                reader.Close();
                lonFileStream.Close();
                return true;
            }
            catch(Exception)
            {
                // An exception partway through returns false but keeps the records already added.
                return false;
            }
        }
        /// <summary>
        /// 將陣列内容寫至指定檔案中。
        /// </summary>
        /// <param name="FileName">借券股票額度表資料檔</param>
        public bool SaveToFile(string FileName)
        {
            // An empty list is never saved, so an existing file cannot be overwritten with an
            // empty one by this method.
            if (lonArray.Count == 0)
                return false;
            if (FileName.Trim().Length == 0)
                return false;
            MemoryStream lonFileStream = new MemoryStream();
            // Byte arrays are written raw with no length prefix, so limitSymbol and otherSymbol
            // must each hold exactly 4 bytes or every later record shifts.
            BinaryWriter writer = new BinaryWriter(lonFileStream, System.Text.Encoding.GetEncoding(950));
            for (int i = 0; i < lonArray.Count; i++)
            {
                LonFileStruct myData = (LonFileStruct)lonArray[i];
                writer.Write(myData.date);                  //申報日
                writer.Write(myData.accommodationBuy);      //借劵賣出委託借入股票面額
                writer.Write(myData.accommodationSell);     //借劵買入委託出借股票面額
                writer.Write(myData.accommodationAcquit);   //本日償還股票面額
                writer.Write(myData.accommodationBalance);  //借劵賣出委託交易後股票餘額
                writer.Write(myData.accommodationLimit);    //本日披露之庫存借入股數上限
                writer.Write(myData.stockSell);             //本日賣出股票面額
                writer.Write(myData.stockBuy);              //本日買入股票面額
                writer.Write(myData.stockAcquit);           //本日償還股票面額
                writer.Write(myData.stockBalance);          //普通賣出交易後股票餘額
                writer.Write(myData.stockLimit);            //本日揭露之股票賣出昨日餘額上限
                writer.Write(myData.limitSymbol);           //股票額度控制符號
                writer.Write(myData.meltdownQuantity);      //漲跌停委託數量
                writer.Write(myData.otherSymbol);
                writer.Write(myData.reserve1);              //保留欄位
                writer.Write(myData.reserve2);              //保留欄位
            }
            try
            {
                using FileStream stream =new FileStream(FileName.Trim(), FileMode.Create);
                lonFileStream.WriteTo(stream);
                stream.Close();
                writer.Close();
                lonFileStream.Close();
                return true;
            }
            catch(Exception)
            {
                // Any I/O failure returns false, and by then the target file may already have been
                // created or truncated.
                return false;
            }
        }
        /// <summary>
        /// 更新目前檔案。
        /// </summary>
        public bool UpdateFile()
        {
            // Uses the name from the last load; with the parameterless constructor and no load the
            // name is empty and false is returned.
            return SaveToFile(fileName);
        }
    }
}
