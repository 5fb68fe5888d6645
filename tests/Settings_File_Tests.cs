/*
 * Saves a Global_Parameters_Struct to the settings file, loads it back, and checks that a value
 * too large for a byte fails the load and that missing keys take defaults. Each test gets a fresh
 * temporary file, because xUnit creates a new instance per test.
 */
using System.IO;
using Xunit;

namespace HID_CardReader_Monitor.Tests
{
    public class Settings_File_Tests
    {
        private string File_Name = Path.GetTempFileName();

        [Fact]
        public void Saved_Settings_Load_Back()
        {
            Global_Parameters_Struct Saved = new Global_Parameters_Struct { Total_Data_Bits = 34, Data_Max_Length = 255 };
            // Preset to 0 so every checked value has to come from the file.
            Global_Parameters_Struct Loaded = new Global_Parameters_Struct { Total_Data_Bits = 0, Facility_Code_Start_Bit = 0, Data_Max_Length = 0 };

            APPLICATION_SETTINGS.Save_Application_Settings(Saved, File_Name);

            Assert.True(APPLICATION_SETTINGS.Load_Application_Settings(ref Loaded, File_Name));
            Assert.Equal(34, Loaded.Total_Data_Bits);
            // Saved never set this field, yet 1 comes back.
            Assert.Equal(1, Loaded.Facility_Code_Start_Bit);
            Assert.Equal(255, Loaded.Data_Max_Length);
        }

        [Fact]
        public void A_Value_That_Is_Not_A_Byte_Fails_The_Load()
        {
            Global_Parameters_Struct Loaded = new Global_Parameters_Struct();

            // 256 does not fit in a byte, so the whole load reports false.
            File.WriteAllText(File_Name, "[GLOBAL SETTINGS]\nDATA MAX LENGTH=256\n");

            Assert.False(APPLICATION_SETTINGS.Load_Application_Settings(ref Loaded, File_Name));
        }

        [Fact]
        public void A_Missing_Key_Takes_Its_Default()
        {
            Global_Parameters_Struct Loaded = new Global_Parameters_Struct { Data_Start_Bit = 0 };

            // The key under [OTHER] is not taken, so DATA START BIT falls back to 9 while TOTAL
            // DATA BITS comes from [GLOBAL SETTINGS].
            File.WriteAllText(File_Name, "[OTHER]\nDATA START BIT=7\n[GLOBAL SETTINGS]\nTOTAL DATA BITS=40\n");

            Assert.True(APPLICATION_SETTINGS.Load_Application_Settings(ref Loaded, File_Name));
            Assert.Equal(40, Loaded.Total_Data_Bits);
            Assert.Equal(9, Loaded.Data_Start_Bit);
        }
    }
}
