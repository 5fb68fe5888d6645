/*
 * Runs one request-and-answer exchange with the reader at a time. Send_Command builds the frame,
 * resets the send count and writes it at once. The caller then keeps calling Poll, which reads the
 * bytes that have arrived, cuts them into lines at CR or LF, and passes each line to
 * Process_Incoming_Line until one parses. A parsed answer clears Pending_Command, and that stops
 * Poll from resending. If the interval passes and sends are left, Poll writes the frame again;
 * otherwise it reports failure.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;

namespace HID_CardReader_Monitor
{
    /// <summary>
    /// Owns the serial port: sends one command with its retries and turns the reader's answer
    /// lines into a Process_Message_Result. Poll is called by the window's timer.
    /// </summary>
    class HID_CardReader_Comm_Manager
    {
        public SerialPort Port = new SerialPort();
        public Incoming_Message_Parser Parser = new Incoming_Message_Parser();
        /// <summary>
        /// Null when nothing is awaited; Poll neither resends nor times out while it is null.
        /// </summary>
        public Command_To_Send_To_Device_Object Pending_Command;
        public Global_Parameters_Struct Device_Parameters;
        /// <summary>
        /// Starts as a no-op, so logging works before a caller assigns its own sink.
        /// </summary>
        public Action<string> Log_Line = delegate { };

        /// <summary>
        /// Holds the bytes of a line that no CR or LF has ended yet; it is kept across Poll calls
        /// so a line split over two reads is joined.
        /// </summary>
        private List<byte> Incoming_Line = new List<byte>();
        /// <summary>
        /// Set by Send_Command and passed to the parser with every answer line.
        /// </summary>
        private bool Zaltazo_Protocol;
        private int Sends_Done;
        private DateTime Last_Send_Time;

        /// <summary>
        /// Reads seven consecutive bytes from Start_Index in field order, so callers must keep
        /// their own ordering the same; a list shorter than Start_Index + 7 throws on indexing.
        /// </summary>
        public static Global_Parameters_Struct Get_Parameters(IList<byte> Values, int Start_Index)
        {
            Global_Parameters_Struct Result = new Global_Parameters_Struct();

            Result.Total_Data_Bits = Values[Start_Index];
            Result.Facility_Code_Start_Bit = Values[Start_Index + 1];
            Result.Facility_Code_Total_Data_Bits = Values[Start_Index + 2];
            Result.Facility_Code_Max_Length = Values[Start_Index + 3];
            Result.Data_Start_Bit = Values[Start_Index + 4];
            Result.Data_Total_Data_Bits = Values[Start_Index + 5];
            Result.Data_Max_Length = Values[Start_Index + 6];

            return Result;
        }

        public void Send_Command(bool Zaltazo, byte Device_ID, string Command, int Total_Retries, int Retries_Interval)
        {
            Zaltazo_Protocol = Zaltazo;
            Pending_Command = new Command_To_Send_To_Device_Object(Global_Functions.Create_Command(Zaltazo, Device_ID, Command), Total_Retries, Retries_Interval);
            // Reset before the first send, so with Total_Retries 3 the frame is written three
            // times in all.
            Sends_Done = 0;
            Send_Pending_Command();
        }

        private void Send_Pending_Command()
        {
            Port.Write(Pending_Command.Data + "\r\n");
            Sends_Done++;
            // Poll measures the retry interval from this moment.
            Last_Send_Time = DateTime.Now;
            Log_Line("Sent: " + Pending_Command.Data);
        }

        public Process_Message_Result Poll()
        {
            Process_Message_Result Result = new Process_Message_Result();
            byte[] Incoming_Bytes = new byte[Port.BytesToRead];

            //-------------------------------------
            //Split The Incoming Bytes Into Lines
            //-------------------------------------
            if (Incoming_Bytes.Length > 0)
                Port.Read(Incoming_Bytes, 0, Incoming_Bytes.Length);

            foreach (byte Incoming_Byte in Incoming_Bytes)
            {
                // Example: "AB\r\n" yields one line "AB"; the LF then finds Incoming_Line empty
                // and is skipped.
                if (Incoming_Byte != '\r' && Incoming_Byte != '\n')
                    Incoming_Line.Add(Incoming_Byte);
                else if (Incoming_Line.Count > 0)
                {
                    Log_Line("Received: " + Encoding.ASCII.GetString(Incoming_Line.ToArray()));
                    // Once a line has finished the transaction, later lines in the same batch are
                    // logged but not processed, so the success result is kept.
                    if (Result.Message_Result != Comm_Transaction_Message_Result.TRANSACTION_SUCCSSESFULY_FINISHED)
                        Result = Process_Incoming_Line();
                    Incoming_Line.Clear();
                }
            }

            //-------------------------------------------
            //Send Again Or Give Up When Interval Is Over
            //-------------------------------------------
            if (Pending_Command != null && (DateTime.Now - Last_Send_Time).TotalMilliseconds >= Pending_Command.Send_Retries_Time_Interval)
            {
                if (Sends_Done < Pending_Command.Total_Retries_To_Send_Command)
                    Send_Pending_Command();
                else
                {
                    // Reached only while a command is still pending, so a success in this same
                    // poll, which cleared it, is never overwritten by failure.
                    Pending_Command = null;
                    Result.Message_Result = Comm_Transaction_Message_Result.TRANSACTION_FAILED_STOP_DO_RETRIES;
                    Result.Text_Result = "No valid response from device";
                }
            }

            return Result;
        }

        private Process_Message_Result Process_Incoming_Line()
        {
            Process_Message_Result Result = new Process_Message_Result();
            List<byte> Data = Parser.Binary_Result_List;

            // A failed parse leaves Pending_Command set, so Poll keeps resending.
            Result.Message_Result = Comm_Transaction_Message_Result.KEEP_WAITING_FOR_VALID_RESPONE;
            if (Parser.Try_To_Process_Incoming_Message(Incoming_Line, Zaltazo_Protocol) == false)
                return Result;

            // Clearing it stops further resends and the timeout.
            Pending_Command = null;
            Result.Message_Result = Comm_Transaction_Message_Result.TRANSACTION_SUCCSSESFULY_FINISHED;

            if (Parser.Current_Message_Type == HID_CardReader_Message_Types.VERSION_REQUEST_COMMAND)
                Result.Text_Result = "Version: " + Data[1] + "." + Data[2] + "." + Data[3] + "." + Data[4];
            else if (Parser.Current_Message_Type == HID_CardReader_Message_Types.GET_PARAMETERS_COMMAND)
            {
                // Stored for the window to copy into its fields; offsets 1 to 7 become the seven
                // fields.
                Device_Parameters = Get_Parameters(Data, 1);
                Result.Text_Result = "Settings: " + string.Join(", ", Data.GetRange(1, 7));
            }
            else
                Result.Text_Result = "Card Data: " + BitConverter.ToString(Data.ToArray(), 1, 9).Replace('-', ' ');

            return Result;
        }
    }
}
