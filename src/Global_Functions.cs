/*
 * Static helpers for timestamps, COM port names and the hex-text commands sent to the card reader.
 * Each Get_..._Command method starts with the message type byte from HID_CardReader_Message_Types
 * as two uppercase hex digits. Create_Command then wraps that text in one of two comma-separated
 * envelopes, chosen by the Zaltazo flag.
 */
using System;

namespace HID_CardReader_Monitor
{
    class Global_Functions
    {
        public static string Get_Current_Time_As_String()
        {
            string Result = "";
            DateTime Now = DateTime.Now;

            // Produces HH:MM:SS:mmm with zero padding, e.g. 09:05:03:042; the milliseconds also
            // use a colon separator.
            Result += Now.Hour.ToString("00") + ":";
            Result += Now.Minute.ToString("00") + ":";
            Result += Now.Second.ToString("00") + ":";
            Result += Now.Millisecond.ToString("000");

            return Result;
        }

        /// <summary>
        /// Strips characters from the end until a digit is found, e.g. "COM4 AT" loses T, A and the
        /// space and returns "COM4". Index 0 is never tested, so a name with no digit after its
        /// first character returns an empty string.
        /// </summary>
        public static string Get_Fixed_Port_Name(string Original_Port_Name)
        {
            for(int i = Original_Port_Name.Length - 1; i > 0; i--)
            {
                if (Original_Port_Name[i] >= '0' && Original_Port_Name[i] <= '9')
                    return Original_Port_Name;  //the port is good
                else
                    Original_Port_Name = Original_Port_Name.Remove(i, 1);  //remove illigal character to -1 (example: in GPRS-GSM-Q (COM4 AT Interface) the ' ' is illigal char)
            }

            return "";  //return empty string
        }

        public static string Get_Load_Version_Command()
        {
            byte Command_Type = (byte)HID_CardReader_Message_Types.VERSION_REQUEST_COMMAND;

            return Command_Type.ToString("X2");
        }

        public static string Get_Load_Settings_From_Device_Command()
        {
            byte Command_Type = (byte)HID_CardReader_Message_Types.GET_PARAMETERS_COMMAND;

            return Command_Type.ToString("X2");
        }

        public static string Get_Load_Card_Data_From_Device_Command()
        {
            byte Command_Type = (byte)HID_CardReader_Message_Types.GET_CARD_ROW_DATA_COMMAND;

            return Command_Type.ToString("X2");
        }

        /// <summary>
        /// Builds sixteen hex characters: the BB type byte, then the seven fields in class order,
        /// each as two digits. With the default values this gives BB1A010803091005.
        /// </summary>
        public static string Get_Send_Settings_To_Device_Command(Global_Parameters_Struct Parameters_Values_Object)
        {
            string Result = "";
            byte Command_Type = (byte)HID_CardReader_Message_Types.SET_PARAMETERS_COMMAND;

            Result += Command_Type.ToString("X2");
            Result += Parameters_Values_Object.Total_Data_Bits.ToString("X2");
            Result += Parameters_Values_Object.Facility_Code_Start_Bit.ToString("X2");
            Result += Parameters_Values_Object.Facility_Code_Total_Data_Bits.ToString("X2");
            Result += Parameters_Values_Object.Facility_Code_Max_Length.ToString("X2");
            Result += Parameters_Values_Object.Data_Start_Bit.ToString("X2");
            Result += Parameters_Values_Object.Data_Total_Data_Bits.ToString("X2");
            Result += Parameters_Values_Object.Data_Max_Length.ToString("X2");

            return Result;
        }

        /// <summary>
        /// Device_ID is written in decimal. For Device_ID 7 and command AA, the Zaltazo form is
        /// 153,7,"AA" and the other form is 30,1,7,0,AA.
        /// </summary>
        public static string Create_Command(bool Zaltazo_Protocol, byte Device_ID, string Command)
        {
            if (Zaltazo_Protocol == true)
                return "153," + Device_ID.ToString() + ",\"" + Command + "\"";
            else
                return "30,1," + Device_ID.ToString() + ",0," + Command;
        }
    }
}
