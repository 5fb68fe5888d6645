/*
 * Stores and restores the seven card-format fields of Global_Parameters_Struct as an INI-style
 * file with one [GLOBAL SETTINGS] section. Saving writes the lines directly with a StreamWriter,
 * while loading goes through the Win32 profile functions. Get_Sections_Names lists the sections,
 * and Get_Parameter_As_String reads each key with a fallback default that matches the class
 * defaults. Save_Application_Settings writes exactly the section and key names that
 * Load_Application_Settings looks up, so a name changed in one place must change in the other.
 */
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Collections.Generic;
using System;

namespace HID_CardReader_Monitor
{
    class APPLICATION_SETTINGS
    {
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string lpAppName, string lpKeyName,string lpDefault, StringBuilder lpReturnedString, int nSize, string lpFileName);

        [DllImport("kernel32")]
        private static extern bool WritePrivateProfileString(string lpAppName, string lpKeyName, string lpString, string lpFileName);

        [DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileSectionNamesA")]
        private static extern int GetPrivateProfileSectionNames(byte[] lpszReturnBuffer, int nSize, string lpFileName);

        [DllImport("kernel32.dll")]
        private static extern int GetPrivateProfileInt(string lpAppName, string lpKeyName, int nDefault, string lpFileName);

        [DllImport("kernel32.dll")]
        private static extern int GetPrivateProfileSection(string lpAppName, byte[] lpReturnString, int nSize, string lpFileName);

        //--------------------------
        //Global Config File Format
        //--------------------------
        //[GLOBAL SETTINGS]
        //TOTAL DATA BITS=26
        //FACILITY CODE START BIT=1
        //FACILITY CODE TOTAL DATA BITS=8
        //FACILITY CODE MAX LENGTH=3
        //DATA START BIT=9
        //DATA TOTAL DATA BITS=16
        //DATA MAX LENGTH=5

        public static void Save_Application_Settings(Global_Parameters_Struct Global_Params, string Path)
        {
            // StreamWriter(Path) creates the file or truncates an existing one, so any other
            // sections or keys in it are lost on save.
            List<string> List_For_Saving = new List<string>();
            StreamWriter File_Stream = new StreamWriter(Path);

            File_Stream.AutoFlush = true;
            File_Stream.BaseStream.Position = 0;

            //Format Output List
            List_For_Saving.Add("[GLOBAL SETTINGS]");
            // Values are written as decimal byte text, which Convert.ToByte in
            // Load_Application_Settings parses back. The header line must keep containing GLOBAL
            // SETTINGS, or the load will not find it.
            List_For_Saving.Add("TOTAL DATA BITS=" + Global_Params.Total_Data_Bits.ToString());
            List_For_Saving.Add("FACILITY CODE START BIT=" + Global_Params.Facility_Code_Start_Bit.ToString());
            List_For_Saving.Add("FACILITY CODE TOTAL DATA BITS=" + Global_Params.Facility_Code_Total_Data_Bits.ToString());
            List_For_Saving.Add("FACILITY CODE MAX LENGTH=" + Global_Params.Facility_Code_Max_Length.ToString());
            List_For_Saving.Add("DATA START BIT=" + Global_Params.Data_Start_Bit.ToString());
            List_For_Saving.Add("DATA TOTAL DATA BITS=" + Global_Params.Data_Total_Data_Bits.ToString());
            List_For_Saving.Add("DATA MAX LENGTH=" + Global_Params.Data_Max_Length.ToString());


            //Save To File
            for (int i = 0; i < List_For_Saving.Count; i++)
                File_Stream.WriteLine(List_For_Saving[i]);

            File_Stream.Close();
        }

        /// <summary>
        /// Copies the matching section's values into Result field by field, and returns false if
        /// any conversion threw. If no section name contains GLOBAL SETTINGS, or the file is
        /// missing, nothing throws: Result keeps its prior values and true is returned.
        /// </summary>
        public static bool Load_Application_Settings(ref Global_Parameters_Struct Result, string File_Name)
        {
            List<string> Sections = Get_Sections_Names(File_Name);
            int Errors_Count = 0;

            //Find And Parse The Section
            for (int i = 0; i < Sections.Count; i++)
            {
                try
                {
                    // Uses Contains rather than equality, so the first section whose name includes
                    // GLOBAL SETTINGS is used; the break stops there once all seven fields have
                    // parsed.
                    if (Sections[i].Contains("GLOBAL SETTINGS"))
                    {
                        // A missing key or empty value falls back to the default text, e.g. TOTAL
                        // DATA BITS= gives "26". Convert.ToByte throws for non-numeric text or for
                        // values over 255, such as 300, and fields assigned before the failing one
                        // stay updated.
                        Result.Total_Data_Bits = Convert.ToByte(Get_Parameter_As_String(Sections[i], "TOTAL DATA BITS", "26", File_Name));
                        Result.Facility_Code_Start_Bit = Convert.ToByte(Get_Parameter_As_String(Sections[i], "FACILITY CODE START BIT", "1", File_Name));
                        Result.Facility_Code_Total_Data_Bits = Convert.ToByte(Get_Parameter_As_String(Sections[i], "FACILITY CODE TOTAL DATA BITS", "8", File_Name));
                        Result.Facility_Code_Max_Length = Convert.ToByte(Get_Parameter_As_String(Sections[i], "FACILITY CODE MAX LENGTH", "3", File_Name));
                        Result.Data_Start_Bit = Convert.ToByte(Get_Parameter_As_String(Sections[i], "DATA START BIT", "9", File_Name));
                        Result.Data_Total_Data_Bits = Convert.ToByte(Get_Parameter_As_String(Sections[i], "DATA TOTAL DATA BITS", "16", File_Name));
                        Result.Data_Max_Length = Convert.ToByte(Get_Parameter_As_String(Sections[i], "DATA MAX LENGTH", "5", File_Name));

                        break;
                    }
                }
                catch (Exception)
                {
                    // A failure skips the break, so later matching sections are still tried, but
                    // the false result stands.
                    Errors_Count++;
                }
            }

            //Return Status
            if (Errors_Count == 0)
                return true;
            else
                return false;

        }

        /// <summary>
        /// Reads one key as text through GetPrivateProfileString, which copies the default into the
        /// buffer when the key is absent and returns the count of characters copied. A value longer
        /// than 999 characters is cut to fit the 1000-character buffer.
        /// </summary>
        private static string Get_Parameter_As_String(string Section, string Key, string Default, string Path)
        {
            int Max_Chars = 1000;
            StringBuilder Temp = new StringBuilder(Max_Chars);
            string Result;

            //Get The Key Value
            Result = Default; //default value

            // A zero count means the copied text was empty, so the default is kept; this also
            // covers a present key with an empty value.
            if (GetPrivateProfileString(Section, Key, Default, Temp, Max_Chars, Path) != 0)  //at least 1 char was loadded
                Result = Temp.ToString();

            return Result;
        }

        /// <summary>
        /// The ANSI entry point fills the buffer with section names separated by null characters,
        /// and Ret_Val counts them up to, but not including, the final terminator. For sections A
        /// and B the text is "A\0B\0", which splits into A, B and an empty string.
        /// </summary>
        private static List<string> Get_Sections_Names(string Path)
        {
            int Max_Chars = 10000;
            byte[] Sections_Names_Data = new byte[Max_Chars];
            List<string> Result = new List<string>();

            int Ret_Val = 0;
            string[] tmpAdd;

            //Get The Sections Name
            Ret_Val = GetPrivateProfileSectionNames(Sections_Names_Data, Max_Chars, Path);
            tmpAdd = Encoding.Default.GetString(Sections_Names_Data, 0, Ret_Val).Split('\0');

            // Skips the last split element, the empty string after the trailing null. With no
            // sections Ret_Val is 0, the split yields one empty string and the list stays empty.
            for (int i = 0; i < (tmpAdd.Length - 1); i++)
                Result.Add(tmpAdd[i]);

            return Result;
        }
    }
}
