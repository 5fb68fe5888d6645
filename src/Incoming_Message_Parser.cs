/*
 * Decodes a reply from the card reader. The ASCII bytes after a fixed header are read in pairs as
 * hex digits into Binary_Result_List, and the first decoded byte picks the message type.
 * Try_To_Process_Incoming_Message returns true only for version, get-parameters or card-data
 * replies long enough for their payload, and leaves the decoded bytes and Current_Message_Type
 * public for the caller. Each call clears the byte list first, but the type is overwritten only on
 * success, so it keeps its last value until Reset_Data runs.
 */
using System;
using System.Collections.Generic;

namespace HID_CardReader_Monitor
{
    class Incoming_Message_Parser
    {
        public HID_CardReader_Message_Types Current_Message_Type;
        public List<byte> Binary_Result_List;

        public Incoming_Message_Parser()
        {
            Binary_Result_List = new List<byte>();
            Reset_Data();
        }

        public void Reset_Data()
        {
            Current_Message_Type = HID_CardReader_Message_Types.INVALID_MESSAGE_TYPE;
            Binary_Result_List.Clear();
        }

        public bool Try_To_Process_Incoming_Message(List<byte> Incoming_Data_Buffer, bool Zaltazo_Protocol)
		{
            int Data_Start_Index = -1;
            byte Converted_Result = 0;

            //-----------------
            //Reset Parameters
            //-----------------
            Binary_Result_List.Clear();

			try
			{               
                //---------------------------------------------------------
                //Remove Data Headers If Zaltazo Proptocol Option Is Enabled
                //---------------------------------------------------------              
                if (Zaltazo_Protocol == true)
                    Data_Start_Index = 6;  //Jump Over Zaltazo Headers
                else
                    Data_Start_Index = 5;  //Jump Over 1Wire Headers

                //----------------------------------------------------------
                //Check If Pointer Is Valid And Contains More Than One Byte
                //----------------------------------------------------------
                if (Data_Start_Index < Incoming_Data_Buffer.Count)
                {
                    //-----------------------------
                    //Convert ASCII To Binary Data
                    //-----------------------------
                    for (int i = Data_Start_Index; i < Incoming_Data_Buffer.Count; )
                    {
                        // Two characters become one byte, e.g. 'C','C' give 0xCC. With an odd
                        // number of characters after the header, the second read runs past the
                        // end. The exception is caught below and false is returned, with the bytes
                        // decoded so far left in the list.
                        Converted_Result = (byte)(HexToNibble(Incoming_Data_Buffer[i++]) << 4);
                        Converted_Result |= HexToNibble(Incoming_Data_Buffer[i++]);
                        Binary_Result_List.Add(Converted_Result);
                    }

                    //---------------------------------
                    //Check If There Is Any Valid Data
                    //---------------------------------
                    if (Binary_Result_List.Count > 0)
                    {
                        //---------------
                        //Parse Messages
                        //---------------
                        if (((Binary_Result_List[0] == (byte)HID_CardReader_Message_Types.VERSION_REQUEST_COMMAND) && (Binary_Result_List.Count >= 5)) ||
                            ((Binary_Result_List[0] == (byte)HID_CardReader_Message_Types.GET_PARAMETERS_COMMAND) && (Binary_Result_List.Count >= 8)) ||
                            ((Binary_Result_List[0] == (byte)HID_CardReader_Message_Types.GET_CARD_ROW_DATA_COMMAND) && (Binary_Result_List.Count >= 10)))
                        {
                            // Reached only when the first byte is a known type with enough bytes:
                            // 5 for a version reply, 8 for get-parameters (type plus the seven
                            // settings) and 10 for card data. Other types, including ACK 0xFF, are
                            // rejected. Example: header then CC1A010803091005 decodes to 8 bytes
                            // and is accepted as GET_PARAMETERS_COMMAND.
                            Current_Message_Type = (HID_CardReader_Message_Types)Binary_Result_List[0];
                            return true;  //Valid Message
                        }
                    }
                }
			}
			catch { }

            return false;  //No Message
		}
       
        /// <summary>
        /// Maps an ASCII hex digit to its value: '5' (0x35) masked gives 5, and letters subtract 7
        /// before masking, so 'A' (0x41) and 'a' (0x61) both give 0xA. Any other character returns
        /// 0xFF, which the caller does not check: as a high digit it becomes 0xF0, and as a low
        /// digit the OR makes the byte 0xFF.
        /// </summary>
        private byte HexToNibble(byte Nibble)
        {
            if ((Nibble >= '0') && (Nibble <= '9'))
                return (byte)(Nibble & 0xF);

            if ((Nibble >= 'A' && (Nibble <= 'F')) || ((Nibble >= 'a') && (Nibble <= 'f')))
                return (byte)((Nibble - 7) & 0xF);

            return 0xFF;  //error
        }

        /// <summary>
        /// Inverse of HexToNibble for the low four bits, giving uppercase: 10 becomes 0x3A, and
        /// adding 7 moves it to 'A' (0x41).
        /// </summary>
        private byte NibbleToHex(byte Nibble)
        {
            Nibble &= 0xF;
            Nibble |= (byte)'0';

            if (Nibble > '9')
                Nibble += 7;

            return Nibble;
        }
    }
}
