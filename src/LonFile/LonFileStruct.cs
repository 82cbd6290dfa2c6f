/*
 * Holds one 16-field daily record, made of a uint date, integer quantities and two 4-byte symbol
 * fields, and renders it as a fixed-width text row.
 */
namespace TelveLor.LonFile
{
	public class LonFileStruct
	{
		/// <summary>
		/// The date, thirteen int fields and the two 4-byte arrays add up to 4 + 52 + 8 = 64 bytes.
		/// </summary>
		public static readonly int recordSize = 64;
		public static readonly int fieldCount = 16;
		public uint date; //交易日
		public int accommodationBuy; //主管機關融資買
		public int accommodationSell; //主管機關融資賣
		public int accommodationAcquit; //主管機關融通償還
		public int accommodationBalance; //主管機關融通餘額
		public int accommodationLimit; //主管機關融通次限額
		public int stockSell; //主管機關融券賣
		public int stockBuy; //主管機關融券買
		public int stockAcquit; //主管機關融券償還
		public int stockBalance; //主管機關融券餘額
		public int stockLimit; //主管機關融券次限額
		public byte [] limitSymbol; //當日是否為禁止賣出
		public int meltdownQuantity; //當日可賣
		public byte [] otherSymbol; //備註欄
		public int reserve1; //保留欄位
		public int reserve2; //保留欄位
		
		public LonFileStruct()
		{
			this.date = 0;
			this.accommodationBuy = 0;
			this.accommodationSell = 0;
			this.accommodationAcquit = 0;
			this.accommodationBalance = 0;
			this.accommodationLimit = 0;
			this.stockBuy = 0;
			this.stockSell = 0;
			this.stockAcquit = 0;
			this.stockBalance = 0;
			this.stockLimit = 0;
			// Both arrays keep exactly four bytes to fit that 64-byte total; they start filled
			// with byte value 32.
			this.limitSymbol = new byte [4];
			this.limitSymbol[0] = this.limitSymbol[1] = this.limitSymbol[2] = this.limitSymbol[3] = 32;
			this.meltdownQuantity = 0;
			this.otherSymbol = new byte [4];
			this.otherSymbol[0] = this.otherSymbol[1] = this.otherSymbol[2] = this.otherSymbol[3] = 32;
			this.reserve1 = 0;
			this.reserve2 = 0;
		}

		public override string ToString()
		{
			// Each of the 16 values is left-aligned in a 10-character column, so a row is at least
			// 160 characters; the arrays are shown as code page 950 text through
			// Utl.Big5BytesToString.
			return string.Format("{0,-10}{1,-10}{2,-10}{3,-10}{4,-10}{5,-10}{6,-10}{7,-10}{8,-10}{9,-10}{10,-10}{11,-10}{12,-10}{13,-10}{14,-10}{15,-10}",
					this.date , this.accommodationBuy , this.accommodationSell , this.accommodationAcquit , this.accommodationBalance , this.accommodationLimit , 
					this.stockSell , this.stockBuy , this.stockAcquit , this.stockBalance , this.stockLimit , 
					Utl.Big5BytesToString(this.limitSymbol) , this.meltdownQuantity , Utl.Big5BytesToString(this.otherSymbol) , this.reserve1 , this.reserve2 );
		}
	}
}
