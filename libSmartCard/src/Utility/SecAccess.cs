using System;
using System.Text;
using System.ComponentModel;
using System.IO;

namespace libSmartCard.Utility
{
	#region SecretID
	public struct SecretID
	{
		/// <summary>
		/// AppID : Hiword of SecretID 
		/// </summary>
		private byte bAppID;
		/// <summary>
		/// Key Index: Loword of SecretID
		/// </summary>
		private byte bKeyIndex;

		/// <summary>
		/// KeyIndex comes first and AppID second, so on a little-endian platform AppID is the high
		/// byte: AppID 0x12, KeyIndex 0x34 gives 0x1234.
		/// </summary>
		public short getSecretID()
		{
			byte [] b = {bKeyIndex, bAppID};
			return BitConverter.ToInt16(b, 0);
		}
		
		public SecretID(byte AppID, byte KeyIndex)
		{
			this.bAppID = AppID;
			this.bKeyIndex = KeyIndex;
		}
		
		public SecretID(ushort secretID)
		{
			// This is the reverse split of getSecretID: the high byte is AppID and the low byte is
			// KeyIndex.
			this.bAppID = (byte)(secretID>>8);
			this.bKeyIndex = (byte)(secretID &0x00ff);
 
		}
		
		public SecretID(string sectreIDString)
		{
			this.bAppID = 0;
			this.bKeyIndex = 0;
			
			// A string of any other length leaves both parts at zero instead of throwing.
			if(sectreIDString.Length != 4)
				return;

			// Each pair is read as hex, so "1A20" gives AppID 0x1A and KeyIndex 0x20.
			this.bAppID = Byte.Parse(sectreIDString.Substring(0,2), System.Globalization.NumberStyles.HexNumber);
			this.bKeyIndex = Byte.Parse(sectreIDString.Substring(2,2), System.Globalization.NumberStyles.HexNumber);
		}
		
	}
	#endregion

	#region FileEntry
	public class FileEntry
	{
		#region Members
		/// <summary>
		/// Version of FileEntry Block
		/// </summary>
		byte	entryVersion;
		
		/// <summary>
		/// Size of File to store
		/// </summary>
		int 	fileSize;
		
		/// <summary>
		/// Flags for this File
		/// - Binary/ Record
		/// - Dictionary or Filename
		/// - Use Key/not use key
		/// etc...
		/// </summary>
		byte 	flags;
		
		/// <summary>
		/// Access Rights to this File
		/// - none/ Admin/ Admin+User
		/// </summary>
		byte 	accessrights;
		
		/// <summary>
		/// RFU (Reserved for future use, do not use)
		/// </summary>
		byte	appID;
		
		/// <summary>
		/// RFU (Reserved for future use, do not use)
		/// </summary>
		byte	recordNr;
		
		/// <summary>
		/// Container Index which has to be used to link key information with file
		/// </summary>
		byte	containerIndex;
		
		/// <summary>
		/// Secret ID to Link a Secrey Key with the file
		/// </summary>
		short	wSecretID;
		
		/// <summary>
		/// Reserved for future use
		/// </summary>
		int		dwReserved;
		
		/// <summary>
		/// Filename
		/// </summary>
		String	filename;
		
		/// <summary>
		/// Dirname
		/// </summary>
		String	dirname;
		#endregion
		
		#region Properties
		//version of File Entry
		[Browsable(false)]
		public byte EntryVersion {
			get { return entryVersion; }
			set { entryVersion = value; }
		}

		public String Dirname {
			get { return dirname; }
			set { dirname = value; }
		}

		public String	Filename {
			get { return filename; }
			set { filename = value; }
		}

		public int FileSize {
			get { return fileSize; }
			set { fileSize = value; }
		}

		public byte Flags {
			get { return flags; }
			set { flags = value; }
		}

		public byte	Accessrights {
			get { return accessrights; }
			set { accessrights = value; }
		}

		public byte	AppID {
			get { return appID; }
			set { appID = value; }
		}

		public byte RecordNr {
			get { return recordNr; }
			set { recordNr = value; }
		}

		public byte ContainerIndex {
			get { return containerIndex; }
			set { containerIndex = value; }
		}

		public short SecretID {
			get { return wSecretID; }
			set { wSecretID = value; }
		}

		[Browsable(false)]
		public int Reserved {
			get { return dwReserved; }
			set { dwReserved = value; }
		}

		public bool isSecured 
		{
			get {
				// Only accessrights 1 and 3 count as unsecured; every other value, including 0,
				// counts as secured.
				return this.accessrights != 1 && this.accessrights != 3;
			}
		}
		
		public bool isDirectory 
		{
			get {
				return quanevioVFS.isFlagSet(this.flags, quanevioVFS.FLAG_VFS_FILE_DIRECTORY);				
			}
		}
		#endregion
		
		#region Operations
		/// <summary>
		///  Serialize the File Information to 34 Bytes of data without terminating zeros
		/// </summary>
		/// <returns>Byte Stream</returns>
		public byte [] getBytes()
		{
			// Layout: version at 0, size at 1-4, flags at 5, rights at 6, appID at 7, recordNr at
			// 8, container at 9, secret ID at 10-11, bytes 12-15 stay zero, filename at 16-24 and
			// dirname at 25-33.
			byte [] ret = new byte[34];
			
			ret[0]	= this.entryVersion;
			//Size
			Array.Copy(BitConverter.GetBytes(this.FileSize), 0, ret, 1, 4);
			//flags
			ret[5]	= this.Flags;
			//accessrights
			ret[6] 	= this.Accessrights;
			//APPID
			ret[7] 	= this.appID;
			//Record Number
			ret[8] 	= this.recordNr;
			//Container Index
			ret[9] 	= this.containerIndex;
			//Secret ID
			Array.Copy(BitConverter.GetBytes(this.SecretID), 0, ret, 10, 2);
			//Filename (max 9 bytes)
			byte [] dummy = Encoding.UTF8.GetBytes(this.Filename); 
			// Names longer than eight bytes are cut to nine bytes, which fills the field with no
			// terminating zero; shorter names are zero-padded.
			if (dummy.Length > 8)
				Array.Copy(dummy, 0, ret, 16, 9);
			else
				Array.Copy(dummy, 0, ret, 16, dummy.Length);
			//now Dirname
			dummy = Encoding.UTF8.GetBytes(this.dirname);
			if (dummy.Length > 8)
				Array.Copy(dummy, 0, ret, 25, 9);
			else
				Array.Copy(dummy, 0, ret, 25, dummy.Length);
			
			return ret;
		}
		#endregion
	}
	#endregion

}
