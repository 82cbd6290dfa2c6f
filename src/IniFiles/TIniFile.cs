/*
 * Keeps an INI-style text file in memory and writes it back on request or on disposal. The
 * constructor loads lines through Utl.LoadFromFile, and SetStrings splits them into lead lines
 * that come before the first header and a list of sections, each holding its own lines. Typed Read
 * methods go through ReadString and return the caller's default when the key is missing or
 * conversion fails. Typed Write methods format the value as text and go through WriteString, which
 * marks the object modified. UpdateFile, or Dispose when modified, rebuilds the lines with
 * GetStrings and saves them.
 */
using System;
using System.Collections;

namespace TelveLor.IniFiles
{
	public class TIniFile : IDisposable
	{
		//内部类
		private class IniData
		{
			public string sectionString;
			/// <summary>
			/// Section lines in file order: normalized name=value entries plus any other lines such
			/// as comments or blanks.
			/// </summary>
			public ArrayList valueArray;
            
			public IniData()
			{
				this.sectionString="";
				this.valueArray=new ArrayList();
			}
		}

		private string				fileName;
		private ArrayList			sectionArray;
		/// <summary>
		/// Trimmed lines seen before the first header, written back ahead of all sections.
		/// </summary>
		private ArrayList			preMarkArray;
		private bool				disposed = false;
		private bool				haveModify = false;

		public TIniFile(string FileName)
		{
			this.fileName = FileName.Trim();
			this.sectionArray = new ArrayList();
			this.preMarkArray = new ArrayList();
			this.LoadValues();
		}

		~TIniFile()
		{
			this.Dispose(true);
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize( this );
		}

		private void Dispose(bool Disposing)
		{
			if(!this.disposed)
			{
				// The disposed flag limits this to one pass, so repeated Dispose calls save at
				// most once, and an unmodified object never rewrites its file.
				if(Disposing && haveModify)
					this.UpdateFile();
			}
			this.disposed = true;
		}

		public string FileName
		{
			get { return this.fileName; }
		}

		/// <summary>
		/// Appends without checking for an existing name; IndexOf returns the first match, so a
		/// later section with the same name is written back but never reached by reads or writes.
		/// </summary>
		private ArrayList AddSection(string SectionString)
		{
			TIniFile.IniData tempIniData=new TIniFile.IniData ();

			tempIniData.sectionString=SectionString;
			this.sectionArray.Add(tempIniData);

			return tempIniData.valueArray;
		}

		private void GetStrings(ArrayList TargetList)
		{
			if ( this.sectionArray==null || TargetList==null )
				return;
            
			// Output order is the lead lines, then each section as a bracketed header followed by
			// its stored lines.
			TargetList.Clear();
            
			int i;

			//先加入 text 格式
			if ( this.preMarkArray!=null )
				for (i=0;i<this.preMarkArray.Count;i++)
					TargetList.Add (this.preMarkArray[i]);

			//以下加入 Section+Value 格式
			for (i=0;i<this.sectionArray.Count;i++)
			{
				TIniFile.IniData tempIniData=((TIniFile.IniData)(this.sectionArray[i]));
				TargetList.Add ("["+tempIniData.sectionString+"]");                
				for (int j=0;j<tempIniData.valueArray.Count;j++)
					TargetList.Add (tempIniData.valueArray[j]);
			}
		}
        
		private int IndexOf(string SectionString)
		{
			TIniFile.IniData tempIniData;

			for (int i=0;i<this.sectionArray.Count;i++)
			{
				tempIniData = (TIniFile.IniData)(this.sectionArray[i]);
				if (String.Compare(SectionString,tempIniData.sectionString,true)==0)
					return i;
			}
			return -1;
		}
		
		private int IndexOfName (int SectionNumber , string IdentString)
		{
			//搜尋是否存在
			int i;

			if(SectionNumber<0 || SectionNumber>=this.sectionArray.Count)
				return -1;
            
			ArrayList tempArray = ((TIniFile.IniData)sectionArray[SectionNumber]).valueArray;
			for (i=0;i<tempArray.Count;i++)
			{
				string tempString = (string)tempArray[i];
				// A line with no '=', or with '=' first, yields an empty name; the compare ignores
				// case, so "Port" matches a stored "port=80".
				string tempName = Utl.Names(tempString);
				if (String.Compare(IdentString,tempName,true)==0)
				{
					return i;
				}
			}
			return -1;
		}
        
		private void LoadValues()
		{
			ArrayList tempArray = new ArrayList();
			Utl.LoadFromFile(this.fileName , tempArray);
			this.SetStrings(tempArray);
		}        

		//讀取指定資訊
		public bool ReadBool(string Section , string Ident , bool Default)
		{
			// The default goes in as 1 or 0, and any nonzero integer comes back true, so "1" or
			// "0x2" gives true, "0" gives false, and unparsable text gives the default.
			int j = this.ReadInteger(Section , Ident , Convert.ToInt32(Default));
			return Convert.ToBoolean(j);
		}

		public double ReadDouble(string Section , string Ident , double Default)
		{
			try
			{
				string tempString = this.ReadString(Section , Ident , "");
				if ( tempString!="")
					return System.Convert.ToDouble(tempString);
				else
					return Default;
			}
			catch(Exception)
			{
				return Default;
			}
		}

		public DateTime ReadDateTime(string Section , string Ident , DateTime Default)
		{
			try
			{
				string tempString =  this.ReadString(Section , Ident , "");
				if ( tempString!="")
					return System.Convert.ToDateTime(tempString);
				else
					return Default;
			}
			catch(Exception)
			{
				return Default;
			}
		}

		public float ReadFloat(string Section , string Ident , float Default)
		{
			try
			{
				string tempString = this.ReadString(Section , Ident , "");
				if ( tempString!="")
					return System.Convert.ToSingle(tempString);
				else
					return Default;
			}
			catch(Exception)
			{
				return Default;
			}
		}

		public int ReadInteger(string Section , string Ident , int Default)
		{
			try
			{
				string tempString = this.ReadString(Section , Ident , "");
				//若是十六進位，則轉換
				if ( tempString.Length>2 && tempString[0]=='0' )
					if ( tempString[1]=='x' || tempString[1]=='X' )
						return System.Convert.ToInt32(tempString,16);
				
				return int.Parse(tempString);
			}
			catch(Exception)
			{
				return Default;
			}
		}

		public string ReadString(string Section , string Ident , string Default)
		{
			int tempInt=IndexOf(Section);

			if (tempInt<0)
				return Default;

			int identIndex=IndexOfName(tempInt , Ident);
			if (identIndex>=0)
			{
				string tempString = (string)((TIniFile.IniData)sectionArray[tempInt]).valueArray[identIndex] ;
				// Takes the trimmed text after the first '=', so a key present with an empty value
				// returns "" rather than the default.
				tempString = Utl.Values(tempString);
				return tempString;
			}
			return Default;
		}

		private void SetStrings(ArrayList SourceList)
		{
			if ( SourceList==null)
				return;
			string tempString;
			bool sectionFlag;

			ArrayList tempArray=null;

			for (int i=0;i<SourceList.Count;i++)
			{
				sectionFlag=false;
				tempString = ((string)SourceList[i]).Trim();
				//SectionString
				if ( tempString.Length!=0 )
					if ( tempString[0] != ';' )
						if ( tempString[0] == '[' && tempString[tempString.Length-1] == ']' )
						{
							tempString = tempString.Substring(1,tempString.Length-2).Trim();
							// Header lines themselves are not stored; sectionFlag keeps them out of
							// the value list.
							tempArray=AddSection(tempString);
							sectionFlag=true;
						}
				//設定一般格式
				if (tempArray==null)
					preMarkArray.Add(tempString);
				else
					if ( !sectionFlag )
						if (tempString.IndexOf("=")>0)
							tempArray.Add ( Utl.Names(tempString)+"="+Utl.Values(tempString) );
						else
							tempArray.Add ( tempString );
			}
		}
        
		public void UpdateFile()
		{
			//只在有區段的情況下才更新
			if (this.sectionArray.Count>0 )
			{
				ArrayList tempArray=new ArrayList();
				this.GetStrings(tempArray);
				Utl.SaveToFile(this.fileName , tempArray);
			}
			this.haveModify = false;
		}
        
		public void WriteBool (string Section , string Ident , bool Value)
		{
			this.WriteInteger(Section , Ident , Convert.ToInt32(Value));
			this.haveModify = true;
		}

		public void WriteDateTime(string Section , string Ident , DateTime Value)
		{
			this.WriteString(Section , Ident , Value.ToString());
			this.haveModify = true;
		}

		public void WriteDouble (string Section , string Ident , double Value)
		{
			this.WriteString(Section , Ident , Value.ToString());
			this.haveModify = true;
		}

		public void WriteFloat (string Section , string Ident , float Value)
		{
			this.WriteString(Section , Ident , Value.ToString());
			this.haveModify = true;
		}

		public void WriteInteger (string Section , string Ident , int Value)
		{
			this.WriteString(Section , Ident , Value.ToString());
			this.haveModify = true;
		}

		public void WriteString (string Section , string Ident , string Value)
		{
			int i;
			int identIndex;
			ArrayList tempArray;

			i=this.IndexOf (Section);

			if (i>=0)
			{
				tempArray=((TIniFile.IniData)this.sectionArray[i]).valueArray;
				identIndex=IndexOfName(i , Ident);

				if (identIndex>=0)
					tempArray[identIndex] = Ident+"="+Value ;
				else
					tempArray.Add ( Ident+"="+Value );
			}
			else
			{
				tempArray=this.AddSection(Section);
				tempArray.Add(Ident+"="+Value);
			}
			this.haveModify=true;
		}	
	}
}
