/*
 * Holds the seven byte-sized card-format settings used by the settings file and the set-parameters
 * command. It is a class, so Load_Application_Settings fills the caller's instance in place, and
 * the constructor defaults match the fallback strings used when loading.
 */
namespace HID_CardReader_Monitor
{    
    public class Global_Parameters_Struct
    {
        public byte Total_Data_Bits;
        public byte Facility_Code_Start_Bit;
        public byte Facility_Code_Total_Data_Bits;
        public byte Facility_Code_Max_Length;
        public byte Data_Start_Bit;
        public byte Data_Total_Data_Bits;
        public byte Data_Max_Length;

        public  Global_Parameters_Struct()
        {
            Total_Data_Bits = 26;
            Facility_Code_Start_Bit = 1;
            Facility_Code_Total_Data_Bits = 8;
            Facility_Code_Max_Length = 3;
            Data_Start_Bit = 9;
            Data_Total_Data_Bits = 16;
            Data_Max_Length = 5;
        }
    }
}
