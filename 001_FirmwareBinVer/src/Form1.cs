/*
 * Lists the .bin image files of a chosen folder in a WinForms list, with the platform and firmware
 * versions stored inside each image. On load, on Refresh and after a folder is picked, LoadListBox
 * collects the *.bin paths and calls GetBinFileVersionB for each one. That method reads the image
 * header and walks the record headers into the static binFileRecords table and iNumRecords. It
 * then reads the ROM header and scans the file table, where GetVersionInformation and ReadVersion
 * use that table to turn ROM addresses into file positions, then find and parse a version text
 * file. The table is static and rebuilt for each file, so the record walk must finish before any
 * address lookup for that file. GetBinFileVersionA is a separate plain byte scan that returns the
 * text following the old-format marker.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;


namespace FirmwareBinVer
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public class Form1 : GradientFormEx
	{
		/// <summary>
		/// Its SelectedPath is set in InitializeComponent and doubles as the folder listed when the
		/// form loads.
		/// </summary>
		private System.Windows.Forms.FolderBrowserDialog m_FolderBrowserDialog;
		/// <summary>
		/// Holds the folder that Refresh lists; button2_Click writes the picked folder here so
		/// Refresh reloads the same place.
		/// </summary>
		private System.Windows.Forms.TextBox textBox2;
        private FirmwareBinVer.BitmapButton button2;
		private System.Windows.Forms.ListView listView1;
		private System.Windows.Forms.ColumnHeader FileName_columnHeader1;
		private System.Windows.Forms.ColumnHeader PlatformVersion_columnHeader1;

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.ColumnHeader FirmwareVersion_columnHeader1;
		private FirmwareBinVer.BitmapButton button1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		


		public Form1()
		{
            // Required for Windows Form Designer support
			InitializeComponent();

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Designer components are released only on an explicit dispose; the base class is
			// disposed in both cases.
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

        //Format Types
        public enum FormatType
        {
            /// <summary>
            /// NewFormat and OldFormat are the only results LoadListBox shows. NotFound makes
            /// ReadFilesTOCentrys stop scanning at once, while UnKnown lets it move on to the next
            /// file entry.
            /// </summary>
            NewFormat = 0,
            OldFormat = 1,
            UnKnown = 2,
            NotFound = 3
        }

        //Version Structure
        public struct VersionInfo
        {
            /// <summary>
            /// Filled by ReadVersion: platformVersion always, and firmwareVersion and winCEVersion
            /// only when the text could be parsed.
            /// </summary>
            public FormatType   formatType;
            public string platformVersion;
            public string firmwareVersion;
            public string winCEVersion;

            /// <summary>
            /// True when the image was read (new or old format) with both its platform and
            /// firmware versions.
            /// </summary>
            public bool IsValid
            {
                get
                {
                    return (formatType == FormatType.NewFormat || formatType == FormatType.OldFormat) &&
                           !string.IsNullOrEmpty(platformVersion) && !string.IsNullOrEmpty(firmwareVersion);
                }
            }
        }

        /// <summary>
        /// Gets BinFile Version Information 
        /// </summary>
        /// <param name="strBinFilePath">Full path to bin file</param>
        /// <returns>String with version infomration</returns>
        static string verFileName = "buildinc.dat";
        /// <summary>
        /// GetVersionInformation accepts a file entry whose name equals either of these two names.
        /// </summary>
        static string verFileName2 = "buildinc2.dat";
        /// <summary>
        /// Marks old-format version text; ReadVersion strips it by length, and GetBinFileVersionA
        /// searches the raw bytes for it.
        /// </summary>
        static string verFileHeader = "[TELBEZO-PLATFORM-VERSION]\r\n";
        //New Format
        static string platformVerFileHeader = "[PLATFORM]\r\n";         
        /// <summary>
        /// New-format headers are removed only by their lengths in ReadVersion; the text is not
        /// compared, so they must appear in exactly this order: platform, firmware, WinCE.
        /// </summary>
        static string firmwareVerFileHeader = "[FIRMWARE]\r\n";
        static string winCEVersionHeader    = "[WINCE_VERSION]\r\n";
        //Firmware Version that does not exist in a uut on Telbezo1.x platform
        static string firmwareStaticVersion1_5  = "1.5.0.1000";

        /// <summary>
        /// Returns the characters between the end of the old-format marker and the next zero byte,
        /// or "-1" for an empty path, a marker that is never found, or any read error. The file is
        /// read in 8192-byte chunks. Each chunk is first searched byte by byte for the marker, and
        /// once the marker is matched the bytes after it are collected, carrying on into later
        /// chunks until a zero byte appears.
        /// </summary>
        public static string GetBinFileVersionA(string strBinFilePath)
        {
			if(strBinFilePath ==  "")
				return "-1";

            FileStream fs = null;
            try
            {
                //Create an instance of ASCIIEncoding
                ASCIIEncoding aeA = new ASCIIEncoding();

                //Open file for Binary reading
                fs = new FileStream(strBinFilePath, FileMode.Open,FileAccess.Read);
                BinaryReader sr = new BinaryReader(fs);

                //Used to search for the start of the RomHDR structure
                byte[] buffer = new byte[8192];
                // The marker as ASCII bytes, matched one index at a time through searchIndex.
                byte[] byteSearch = aeA.GetBytes(verFileHeader);

                //variables
                bool doneReading = true;
                // active turns true once the last marker byte is matched; from then on bytes are
                // collected instead of searched for.
                bool active = false;
                bool found = false;
                int bufSize = 8192;
                int searchIndex = 0;    //String we are searching for index
                int lastIndex = 0;      //Last index we matched
                int bufIndex = 0;       //Index to the string we are reading and recording
                long fileLength = fs.Length;
                long binIndex = 0;
                long bytesRead;
                string versionName = "";

                // Runs until the whole file has been read or the zero byte ending the version text
                // is seen.
                while( binIndex < fileLength && !found)
                {
                    bytesRead = sr.Read(buffer, 0, bufSize);
                    binIndex += bytesRead;

                    if( binIndex >= 14520880)
                        doneReading = true;

                    doneReading = true;
                    while(doneReading == true)
                    {
                        //
                        // Are we searching for string or Have we found the end of the string
                        // in the buffer?
                        //
                        if(active == true)
                        {
                            // Appends bytes as characters from bufIndex; hitting the chunk end
                            // first resets bufIndex to 0, so collection resumes at the start of
                            // the next chunk.
                            while(!found)
                            {
                                //Have we identified the end of the string
                                if(bufIndex < bufSize && buffer[bufIndex] == 0)
                                {
                                    found = true;
                                    break;
                                }
                                else
                                {
                                    if(bufIndex < bufSize)
                                    {
                                        versionName = versionName + Convert.ToChar(buffer[bufIndex]);
                                        bufIndex++;
                                    }
                                    else
                                    {
                                        bufIndex=0;
                                        doneReading = false;
                                        break;
                                    }
                                }
                            }
                            break;

                        }
                        else
                        {
                            int ii = 0;
                            //Finds the Init String Starting Point
                            // Searches for the next byte of the marker from lastIndex. A match
                            // must fall right after the previous one, or the search starts over
                            // from the first byte.
                            ii = Array.IndexOf(buffer, byteSearch[searchIndex], lastIndex);
                            // -1 means the wanted marker byte does not occur again in the rest of
                            // this chunk.
                            if(ii != -1)
                            {
                                //Did we find the first char of the seq
                                if((searchIndex != 0) && (lastIndex > 0) && (ii != lastIndex + 1))
                                {
                                    lastIndex = ii - searchIndex;
                                    doneReading = true;
                                    searchIndex = 0;
                                }
                                else
                                {
                                    if((ii +1) > bufSize)
                                    {
                                        if((byteSearch.Length) == (searchIndex+1))
                                        {
                                            active = true;
                                            bufIndex = ii + 1;
                                        }
                                        searchIndex++;
                                        doneReading = false;
                                        break;
                                    }
                                        
                                    // The final marker byte matched: bufIndex points at the first
                                    // byte of the version text.
                                    if((byteSearch.Length) == (searchIndex+1))
                                    {
                                        active = true;
                                        bufIndex = ii + 1;
                                    }
                                    lastIndex = ii;
                                    searchIndex++;
                                    doneReading = true;
                                }
                            }
                            else
                            {
                                // No match in this chunk, so matching restarts from marker byte 0
                                // when the next chunk is searched from index 0; a marker split
                                // across two chunks is therefore not joined.
                                lastIndex = 0;
                                doneReading = false;
                                searchIndex = 0;
                            }
                        }


                    } // while Done Reading


                }// End While File Search Loop

                sr.Close();
                fs.Close();

                // found is only set when a zero byte ends the collected text, so text that runs to
                // the end of the file gives "-1".
                if(found == true)
                    return versionName;
                else
                    return "-1";

            }
            catch
            {
                if(fs != null)
                    fs.Close();
                return "-1";
            }

        }

        /// <summary>
        /// Parses the image structure to find the version file. Any exception gives NotFound, and
        /// so do the failure results of the helpers, so LoadListBox skips the file.
        /// </summary>
        public static VersionInfo GetBinFileVersionB(string strBinFilePath)
        {
            VersionInfo Version = new VersionInfo();
            FileStream fs = null;
            try
            {
                //Open file for Binary reading
                fs = new FileStream(strBinFilePath, FileMode.Open, FileAccess.Read);
                BinaryReader sr = new BinaryReader(fs);


                //Read the Header of the Bin File to get the records
                BinFileHeader binFileHeader = new BinFileHeader();
                // Leaves the stream just past the 7-byte signature and two 32-bit fields, which is
                // where the first record header begins.
                ReadBinHeader(sr, binFileHeader);

                //Read the Bin File Records
                uint RomHeaderOffset    = 0;
                // Fills the static record table that GetVersionInformation and ReadVersion use for
                // address lookups, so it must run before them; a result of -1 makes those lookups
                // find nothing.
                iNumRecords             = ReadRecords(sr, binFileRecords, out RomHeaderOffset);

                //Read ROM Header
                ROMHDR romHdr           = new ROMHDR();
                // Seeks to the data of the record whose length is 84; if none was seen the offset
                // is 0 and the read starts at the beginning of the file.
                ReadROMHDR(sr, out romHdr, RomHeaderOffset);

                //Read File Time Entries
                uint NumTOCEntries      = romHdr.nummods * 32;
                // The file table follows the ROM header, 12 further bytes and the module table.
                // Marshal.SizeOf gives 84 for ROMHDR, so with a header at file offset 1000 and 10
                // modules the file entries start at 1000 + 84 + 12 + 320 = 1416.
                uint LoadTOCoffset      = RomHeaderOffset + (uint)(Marshal.SizeOf(romHdr)) + 12 + NumTOCEntries;
                // Sized by numfiles from the header; a value too large to allocate throws and
                // lands in the catch below.
                FILESentry[] filesTOC   = new FILESentry[romHdr.numfiles];
                Version = ReadFilesTOCentrys(sr, filesTOC, LoadTOCoffset, romHdr.numfiles);
            
                sr.Close();
                fs.Close();

                return Version;
            }
            catch
            {
                // A file that cannot be opened or read, such as one whose header gives more files than
                // can be held, is closed and left out of the list.
                if(fs != null)
                    fs.Close();
                Version.formatType = FormatType.NotFound;
                return Version;
            }
                
        }


        /// <summary>
        /// Reads the Header of Th bin file
        /// </summary>
        /// <param name="sr"></param>
        /// <param name="binFileHeader"></param>
        /// <returns></returns>
        private static bool ReadBinHeader(BinaryReader sr, BinFileHeader binFileHeader)
        {

            try
            {

                // Reads 7 + 4 + 4 = 15 bytes, in the field order of BinFileHeader.
                binFileHeader.signature = sr.ReadBytes(7);
                binFileHeader.ImageStart = sr.ReadUInt32();
                binFileHeader.ImageLength = sr.ReadUInt32();
                return true;

            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Read the bin file records from the Bin File to understand what to load
        /// </summary>
        /// <param name="sr"></param>
        /// <param name="binFileRecords"></param>
        /// <param name="ROMHDRoffset"></param>
        /// <returns></returns>
        private static int ReadRecords(BinaryReader sr, BinFileRecord[] binFileRecords, out uint ROMHDRoffset)
        {
            // Assigned first because an out parameter must be set on every path, including the
            // catch.
            ROMHDRoffset = 0;
            try
            {
                // Each record is a 12-byte header (address, length, checksum) followed by length
                // bytes of data, and the records follow one another until the end record.
                long offset = sr.BaseStream.Position;
                long length = sr.BaseStream.Length;
                int cnt = 0;

                while(length > offset)
                {
                    binFileRecords[cnt].address    = sr.ReadUInt32();
                    binFileRecords[cnt].length     = sr.ReadUInt32();
                    binFileRecords[cnt].chksum     = sr.ReadUInt32();
                    // fileoffset is the file position of the record header, so the record data
                    // begins at fileoffset + 12, a fact the address lookups depend on.
                    binFileRecords[cnt].fileoffset = Convert.ToUInt32(offset);
                    
                    //
                    //ROM Header is alway length 84
                    //
                    if(binFileRecords[cnt].length == 84)
                        ROMHDRoffset = Convert.ToUInt32(offset) + 12;
                  
                    // A record other than the first with zero address and zero checksum ends the
                    // list. The count returned includes it, and its address serves as the upper
                    // bound for the last real record in the lookups.
                    if (cnt > 0 && binFileRecords[cnt].address == 0 && binFileRecords[cnt].chksum == 0)
                        return cnt+1;

                    
                    // Seek returns the new position, which becomes the header offset of the next
                    // record.
                    offset = sr.BaseStream.Seek(binFileRecords[cnt].length, SeekOrigin.Current);
                    cnt++;

                }

                // Running out of file without an end record, or overrunning the 1024-entry table
                // (caught below), yields -1.
                return -1;
            }
            catch
            {
                return -1;
            }

        }

        /// <summary>
        /// Read the Rom Header of the record
        /// </summary>
        /// <param name="sr"></param>
        /// <param name="romhdr"></param>
        /// <returns></returns>
        private static bool ReadROMHDR(BinaryReader sr, out ROMHDR romhdr, uint ROMHDRoffset)
        {
            // Assigned before the try so the out value exists even when a read fails and false is
            // returned.
            romhdr = new ROMHDR();
            try
            {
                // An absolute seek, because ReadRecords left the stream at whatever position its
                // walk reached.
                sr.BaseStream.Seek(ROMHDRoffset, SeekOrigin.Begin);
                romhdr.dllfirst         = sr.ReadUInt32();
                romhdr.dlllast          = sr.ReadUInt32();
                romhdr.physfirst        = sr.ReadUInt32();
                romhdr.physlast         = sr.ReadUInt32();
                romhdr.nummods          = sr.ReadUInt32();
                romhdr.ulRAMStart       = sr.ReadUInt32();
                romhdr.ulRAMFree        = sr.ReadUInt32();
                romhdr.ulRAMEnd         = sr.ReadUInt32();
                romhdr.ulCopyEntries    = sr.ReadUInt32();
                romhdr.ulCopyOffset     = sr.ReadUInt32();
                romhdr.ulProfileLen     = sr.ReadUInt32();
                romhdr.ulProfileOffset  = sr.ReadUInt32();
                romhdr.numfiles         = sr.ReadUInt32();
                romhdr.ulKernelFlags    = sr.ReadUInt32();
                romhdr.ulFSRamPercent   = sr.ReadUInt32();
                romhdr.ulDrivglobStart  = sr.ReadUInt32();
                romhdr.ulDrivglobLen    = sr.ReadUInt32();
                // The two 16-bit fields sit between 32-bit ones, matching the struct layout whose
                // size, 84, is used to skip the header.
                romhdr.usCPUType        = sr.ReadUInt16();
                romhdr.usMiscFlags      = sr.ReadUInt16();
                romhdr.pExtensions      = sr.ReadUInt32();
                romhdr.ulTrackingStart  = sr.ReadUInt32();
                romhdr.ulTrackingLen    = sr.ReadUInt32();
                return true;

            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the file entries one at a time and asks GetVersionInformation whether each one is
        /// the version file. It returns the first old- or new-format result with a non-empty
        /// platform version, or the first NotFound. Otherwise it returns the result for the last
        /// entry checked.
        /// </summary>
        private static VersionInfo ReadFilesTOCentrys(BinaryReader sr, FILESentry[] filesEntrys, uint FilesTOCoffset, uint numFiles)
        {
            VersionInfo Version = new VersionInfo(); 
            try
            {
                long offset = sr.BaseStream.Seek(FilesTOCoffset, SeekOrigin.Begin);
                for (uint ii = 0; ii < numFiles; ii++)
                {
                    // Each entry is 28 bytes: attributes, an 8-byte FILETIME, the two sizes, the
                    // name address and the load address.
                    filesEntrys[ii].dwFileAttributes                = sr.ReadUInt32();
                    filesEntrys[ii].ftTime.dwLowDateTime            = sr.ReadInt32();
                    filesEntrys[ii].ftTime.dwHighDateTime           = sr.ReadInt32();
                    filesEntrys[ii].nRealFileSize                   = sr.ReadUInt32();
                    filesEntrys[ii].nCompFileSize                   = sr.ReadUInt32();
                    filesEntrys[ii].lpszFileName                    = sr.ReadUInt32();
                    filesEntrys[ii].ulLoadOffset                    = sr.ReadUInt32();
                    // Saved because GetVersionInformation moves the stream; the seek at the end of
                    // the loop returns here for the next entry.
                    offset = sr.BaseStream.Position;
                    Version = GetVersionInformation(sr, 0x80000000, filesEntrys[ii], verFileName, verFileName2);
                    // A name address outside every record ends the whole scan instead of moving on
                    // to the next entry.
                    if(Version.formatType == FormatType.NotFound)
                    {
                        return Version;
                    }
                    else if (Version.formatType != FormatType.UnKnown)
                    {
                        if (Version.formatType == FormatType.NewFormat)
                        {
                            if (Version.platformVersion != "")
                            {
                                return Version;
                            }
                        }
                        else
                        {
                            if (Version.platformVersion != "")
                            {
                                return Version;
                            }
                        }
                    }
                    // Restores the position just after this entry so the next 28-byte entry is
                    // read in sequence.
                    sr.BaseStream.Seek(offset, SeekOrigin.Begin);
                }
                return Version;
            }
            catch
            {
                Version.formatType = FormatType.NotFound;
                return Version;
            }
        }

        /// <summary>
        /// Finds the record whose address range holds RomOffset plus the entry's name address and
        /// reads the zero-terminated name from the matching file position. If the name matches
        /// either version file name, it hands over to ReadVersion. It returns UnKnown for any other
        /// name and NotFound when no record holds the address or a read fails.
        /// </summary>
        private static VersionInfo GetVersionInformation(BinaryReader sr, uint RomOffset, FILESentry fileEntry, string verFileNameEx, string verFileName2Ex)
        {
            VersionInfo Version = new VersionInfo(); 
            try
            {
                // Stops one short of the count because each record's range ends at the next
                // record's address.
                for (int ii = 0; (iNumRecords - 1) > ii; ii++)
                {
                    if (RomOffset + fileEntry.lpszFileName >= binFileRecords[ii].address &&
                        RomOffset + fileEntry.lpszFileName < binFileRecords[ii + 1].address)
                    {
                        // Equals fileoffset + 12 + (address - record address). Example: a record
                        // at 0x80001000 whose header is at file offset 0x100, with a name at
                        // 0x80001010, gives 0x100 + 12 + 0x10 = 0x11C.
                        uint offset = (RomOffset + fileEntry.lpszFileName) - (binFileRecords[ii].address - (binFileRecords[ii].fileoffset + 12));
                        sr.BaseStream.Seek(offset, SeekOrigin.Begin);

                        string strName = "";
                        char cNext = new char();
                        // BinaryReader.ReadChar reads one character per call, so an ASCII name
                        // ends at its first zero byte; reaching the end of the stream first throws
                        // and gives NotFound.
                        while ((cNext = sr.ReadChar()) != 0)
                        {
                            strName = strName + cNext;
                        }

                        if (strName.Length > 0)
                        {
                            if ((strName == verFileNameEx) ||
                                (strName == verFileName2Ex))
                            {
                                Version =  ReadVersion(sr, strName,
                                            RomOffset, fileEntry.ulLoadOffset, fileEntry.nRealFileSize);
                                return Version;
                            }
                        }
                        // A readable name that is not a version file still returns here, so only
                        // the first record range holding the address is ever checked.
                        Version.formatType = FormatType.UnKnown;
                        return Version;
                    }
                }
                Version.formatType = FormatType.NotFound;
                return Version;
            }
            catch
            {
                Version.formatType = FormatType.NotFound;
                return Version;
            }
        }

        /// <summary>
        /// Reads and formats string into version
        /// </summary>
        /// <param name="sr"></param>
        /// <param name="FileName"></param>
        /// <param name="RomOffset"></param>
        /// <param name="ulLoadOffset"></param>
        /// <param name="dwFileSize"></param>
        /// <returns></returns>
        private static VersionInfo ReadVersion(BinaryReader sr, string FileName,
                        uint RomOffset, uint ulLoadOffset, uint dwFileSize)
        {
            VersionInfo Version = new VersionInfo(); 
            try
            {
                for (int ii = 0; (iNumRecords - 1) > ii; ii++)
                {
                    if (RomOffset + ulLoadOffset >= binFileRecords[ii].address &&
                        RomOffset + ulLoadOffset < binFileRecords[ii + 1].address)
                    {
                        uint offset = (RomOffset + ulLoadOffset) - (binFileRecords[ii].address - (binFileRecords[ii].fileoffset + 12));
                        sr.BaseStream.Seek(offset, SeekOrigin.Begin);

                        string strName = "";
                        char cNext = new char();
                        while ((cNext = sr.ReadChar()) != 0)
                        {
                            strName = strName + cNext;
                        }

                        // Old format: the text after the marker is one dotted version with at
                        // least four parts.
                        if(strName.StartsWith(verFileHeader))
                        {
                            //Old Format - Need To Massage the String passed
                            strName =strName.Remove(0, verFileHeader.Length);
                            Version.formatType      = FormatType.OldFormat;
                            Version.platformVersion = strName;
                            if(Version.platformVersion == "")
                                Version.formatType = FormatType.UnKnown;
    
                            string[] parts = Version.platformVersion.Split('.');
                            // A third part of "X" in either case is rejected; fewer than three or
                            // four parts make parts[2] or parts[3] throw, which the catch turns
                            // into UnKnown.
                            if(parts[2].ToUpper() == "X")
                            {
                                Version.formatType = FormatType.UnKnown;
                                return Version;
                            }
                            else
                            {
                                // Old-format images carry no firmware or WinCE version of their
                                // own, so fixed values are filled in.
                                Version.firmwareVersion = firmwareStaticVersion1_5; 
                                Version.winCEVersion    = "5.0";
                            }
                            Version.platformVersion = String.Format("{0}.{1}.5.{2}",parts[0],parts[1],parts[3]);
                        }
                        else if(strName.StartsWith(platformVerFileHeader))
                        {
                             Version.formatType = FormatType.NewFormat;
                             strName = strName.Remove(0, platformVerFileHeader.Length);

                             //Strip platform version string
                             int ilen = strName.IndexOf("\r", 0);
                             Version.platformVersion = strName.Substring(0,ilen);
                             // Removes the value plus the two characters of its CR LF line break.
                             strName = strName.Remove(0, ilen +2);

                             //Strip firmware string
                             strName = strName.Remove(0, firmwareVerFileHeader.Length);
                             ilen = strName.IndexOf("\r", 0);
                             Version.firmwareVersion = strName.Substring(0,ilen);
                             strName = strName.Remove(0, ilen +2);

                             //Strip winCE version string
                             strName = strName.Remove(0, winCEVersionHeader.Length);
                             // Everything left after the last header, including any trailing
                             // characters, becomes the WinCE version.
                             Version.winCEVersion = strName;
                        }
                        else
                        {
                            Version.formatType = FormatType.UnKnown;
                            return Version;

                        }

                        return Version;
                    }
                }

                // The load address lies in no record range.
                Version.formatType = FormatType.UnKnown;
                return Version;
            }
            catch
            {
                Version.formatType = FormatType.UnKnown;
                return Version;
            }
        }


		private void button1_Click(object sender, System.EventArgs e)
		{
			// An empty box leaves the current list as it is.
			if(textBox2.Text != "")
			{
				this.listView1.Items.Clear();
				LoadListBox(textBox2.Text);
			}
		}

		#region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Form1));
            this.m_FolderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.button2 = new FirmwareBinVer.BitmapButton();
            this.listView1 = new System.Windows.Forms.ListView();
            this.FileName_columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.PlatformVersion_columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.FirmwareVersion_columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.label1 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.button1 = new FirmwareBinVer.BitmapButton();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.SuspendLayout();
            // 
            // m_FolderBrowserDialog
            // 
            this.m_FolderBrowserDialog.Description = "Choose Bin Folder:";
            this.m_FolderBrowserDialog.SelectedPath = "C:\\Program Files\\Seldelio\\Interact Xpress Manager\\System Files\\Bin";
            this.m_FolderBrowserDialog.ShowNewFolderButton = false;
            // 
            // textBox2
            // 
            this.textBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox2.Location = new System.Drawing.Point(8, 40);
            this.textBox2.Name = "textBox2";
            this.textBox2.Size = new System.Drawing.Size(432, 20);
            this.textBox2.TabIndex = 2;
            this.textBox2.Text = "C:\\Program Files\\Seldelio\\Interact Xpress Manager\\System Files\\Bin";
            // 
            // button2
            // 
            this.button2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button2.BorderColor = System.Drawing.Color.DarkBlue;
            this.button2.FocusRectangleEnabled = true;
            this.button2.Image = null;
            this.button2.ImageBorderColor = System.Drawing.Color.Chocolate;
            this.button2.ImageBorderEnabled = true;
            this.button2.ImageDropShadow = true;
            this.button2.ImageFocused = null;
            this.button2.ImageInactive = null;
            this.button2.ImageMouseOver = null;
            this.button2.ImageNormal = null;
            this.button2.ImagePressed = null;
            this.button2.InnerBorderColor = System.Drawing.Color.LightGray;
            this.button2.InnerBorderColor_Focus = System.Drawing.Color.LightBlue;
            this.button2.InnerBorderColor_MouseOver = System.Drawing.Color.Gold;
            this.button2.Location = new System.Drawing.Point(440, 40);
            this.button2.Name = "button2";
            this.button2.OffsetPressedContent = true;
            this.button2.Padding = 5;
            this.button2.Size = new System.Drawing.Size(40, 20);
            this.button2.StretchImage = false;
            this.button2.TabIndex = 3;
            this.button2.Text = "...";
            this.button2.TextDropShadow = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // listView1
            // 
            this.listView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.FileName_columnHeader1,
            this.PlatformVersion_columnHeader1,
            this.FirmwareVersion_columnHeader1});
            this.listView1.Location = new System.Drawing.Point(8, 64);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(472, 256);
            this.listView1.TabIndex = 4;
            this.listView1.View = System.Windows.Forms.View.Details;
            // 
            // FileName_columnHeader1
            // 
            this.FileName_columnHeader1.Text = "FileName";
            this.FileName_columnHeader1.Width = 250;
            // 
            // PlatformVersion_columnHeader1
            // 
            this.PlatformVersion_columnHeader1.Text = "Platform Version";
            this.PlatformVersion_columnHeader1.Width = 110;
            // 
            // FirmwareVersion_columnHeader1
            // 
            this.FirmwareVersion_columnHeader1.Text = "Firmware Version";
            this.FirmwareVersion_columnHeader1.Width = 110;
            // 
            // label1
            // 
            this.label1.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(56, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(376, 24);
            this.label1.TabIndex = 5;
            this.label1.Text = "Select the directory containing your bin file(s).";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(32, 328);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(160, 72);
            this.pictureBox1.TabIndex = 6;
            this.pictureBox1.TabStop = false;
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button1.BorderColor = System.Drawing.Color.DarkBlue;
            this.button1.FocusRectangleEnabled = true;
            this.button1.Image = null;
            this.button1.ImageBorderColor = System.Drawing.Color.Chocolate;
            this.button1.ImageBorderEnabled = true;
            this.button1.ImageDropShadow = true;
            this.button1.ImageFocused = null;
            this.button1.ImageInactive = null;
            this.button1.ImageMouseOver = null;
            this.button1.ImageNormal = null;
            this.button1.ImagePressed = null;
            this.button1.InnerBorderColor = System.Drawing.Color.LightGray;
            this.button1.InnerBorderColor_Focus = System.Drawing.Color.LightBlue;
            this.button1.InnerBorderColor_MouseOver = System.Drawing.Color.Gold;
            this.button1.Location = new System.Drawing.Point(392, 344);
            this.button1.Name = "button1";
            this.button1.OffsetPressedContent = true;
            this.button1.Padding = 5;
            this.button1.Size = new System.Drawing.Size(75, 40);
            this.button1.StretchImage = false;
            this.button1.TabIndex = 7;
            this.button1.Text = "Refresh";
            this.button1.TextDropShadow = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // pictureBox2
            // 
            this.pictureBox2.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.pictureBox2.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
            this.pictureBox2.Location = new System.Drawing.Point(224, 328);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(160, 72);
            this.pictureBox2.TabIndex = 8;
            this.pictureBox2.TabStop = false;
            // 
            // Form1
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(488, 406);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.textBox2);
            this.GradientStartColor = System.Drawing.Color.LightGray;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Form1";
            this.Text = "Xpress Firmware Version Utility V1.6.0";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// Starts the message loop with the form; its Load event fills the list for the default
			// folder.
			Application.Run(new Form1());
		}
		
		
		/// <summary>
		/// Lists the picked folder and copies it into the text box only when the dialog is
		/// confirmed; cancelling changes nothing.
		/// </summary>
		private void button2_Click(object sender, System.EventArgs e)
		{
				if(m_FolderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
				LoadListBox(m_FolderBrowserDialog.SelectedPath);
                
				this.textBox2.Text = m_FolderBrowserDialog.SelectedPath;
				}

		}

		/// <summary>
		/// Rebuilds the list from scratch for a folder. Files that give UnKnown or NotFound are
		/// left out, and a folder that does not exist leaves the list empty.
		/// </summary>
		private void LoadListBox(string strBinFilePath)
		{
			this.listView1.Items.Clear();
			ArrayList arFiles = new ArrayList();

			//Get Bin Files From Bin Folder
			if(GetBinFileList(strBinFilePath, ref arFiles))
			{
                //Get File Versions
                foreach(string strFile in arFiles )
                {
                    // Each call rebuilds the static record table for this file, so files must be
                    // processed one after another.
                    VersionInfo Version = GetBinFileVersionB(strFile);
                    //Create a list item with the file name as the first column and the version as the second
                    if (Version.formatType != FormatType.UnKnown && Version.formatType != FormatType.NotFound)
                    {
                        // Row columns are file name, platform version and firmware version, in the
                        // order of the designer's column headers.
                        ListViewItem NewitemA = new ListViewItem(Path.GetFileName(strFile));
                        NewitemA.Tag = Path.GetFileName(strFile);
                        NewitemA.SubItems.Add(Version.platformVersion);
                        NewitemA.SubItems.Add(Version.firmwareVersion);
                        //Add the item to the listbox
                        this.listView1.Items.Add(NewitemA);
                    }
                }
			}

		}

		/// <summary>
		/// Returns false without touching arFiles when the folder does not exist; otherwise adds
		/// every path returned for the *.bin pattern in that folder and returns true.
		/// </summary>
		private bool GetBinFileList(string strBinFolderPath, ref ArrayList arFiles)
		{
			
				//Check If Directory Exists
				if(Directory.Exists(strBinFolderPath))
				{
					//Retrieve all file names having an extension bin from the directory
					string [] filePaths = Directory.GetFiles(strBinFolderPath, "*.bin");
					foreach (string filePath in filePaths)
					{
						arFiles.Add(filePath);
					}
					return true;
				}
			return false;
		}

        /// <summary>
        /// Record count, including the end record, from the latest ReadRecords call, or -1 when the
        /// walk failed; it bounds every lookup in binFileRecords.
        /// </summary>
        private static int iNumRecords = 0;
        /// <summary>
        /// Pack = 1 places the 7-byte signature directly before the two 32-bit fields, 15 bytes in
        /// all, the count ReadBinHeader reads.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        struct BinFileHeader
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
            public byte[] signature;      // needs to be unsigned
            public UInt32 ImageStart;
            public UInt32 ImageLength;
        }

        /// <summary>
        /// Shared by every file and overwritten on each read; entries past iNumRecords may hold
        /// values from an earlier file but are never read, and more than 1024 records make
        /// ReadRecords fail.
        /// </summary>
        private static BinFileRecord[] binFileRecords = new BinFileRecord[1024];
        /// <summary>
        /// address, length and chksum come from the 12-byte record header; fileoffset is computed
        /// and locates that header in the file.
        /// </summary>
        private struct BinFileRecord
        {
            public UInt32 address;
            public UInt32 length;
            public UInt32 chksum;
            public UInt32 fileoffset;
        }

        /// <summary>
        /// Fields are in file order; with two 16-bit fields among 32-bit ones the size is 84, the
        /// record length ReadRecords uses to spot this header.
        /// </summary>
        struct ROMHDR
        {
            public uint dllfirst;
            public uint dlllast;
            public uint physfirst;
            public uint physlast;
            public uint nummods;
            public uint ulRAMStart;
            public uint ulRAMFree;
            public uint ulRAMEnd;
            public uint ulCopyEntries;
            public uint ulCopyOffset;
            public uint ulProfileLen;
            public uint ulProfileOffset;
            public uint numfiles;
            public uint ulKernelFlags;
            public uint ulFSRamPercent;
            public uint ulDrivglobStart;
            public uint ulDrivglobLen;
            public ushort usCPUType;
            public ushort usMiscFlags;
            public uint pExtensions;
            public uint ulTrackingStart;
            public uint ulTrackingLen;
        }

        /// <summary>
        /// lpszFileName and ulLoadOffset are added to RomOffset to give the ROM addresses of the
        /// entry's name and contents.
        /// </summary>
        private struct FILESentry
        {
            public uint dwFileAttributes;
            public System.Runtime.InteropServices.ComTypes.FILETIME ftTime;
            public uint nRealFileSize;
            public uint nCompFileSize;
            public uint lpszFileName;
            public uint ulLoadOffset;
        }

        /// <summary>
        /// Fills the list on start-up from the dialog's default path, before any folder has been
        /// picked.
        /// </summary>
        private void Form1_Load(object sender, System.EventArgs e)
		{
			LoadListBox(m_FolderBrowserDialog.SelectedPath);
		}

    }


} // End Namespace
