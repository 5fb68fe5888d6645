/*
 * Tests HID_CardReader_Comm_Manager end to end over the serial device, polling in a loop in place
 * of the window's timer. xUnit builds a new instance for each test, so each test opens its own
 * port, starts with an empty Log and closes the port in Dispose. The tests check text results,
 * exact sent frames, retry counts and parser refusals.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Xunit;

namespace HID_CardReader_Monitor.Tests
{
    /// <summary>
    /// Runs against the reader stand-in that `make test` starts on /tmp/ttyHID0 with device ID 1.
    /// </summary>
    public class Device_Tests : IDisposable
    {
        private HID_CardReader_Comm_Manager Comm = new HID_CardReader_Comm_Manager();
        private List<string> Log = new List<string>();

        public Device_Tests()
        {
            Comm.Port.PortName = "/tmp/ttyHID0";
            Comm.Port.Open();
            // Log fills only after this assignment, so Log[0] is the first Sent line of each test.
            Comm.Log_Line = Log.Add;
        }

        public void Dispose()
        {
            Comm.Port.Close();
        }

        /// <summary>
        /// Polls every 10 ms until a final result. A silent device still ends the loop, because
        /// Poll reports failure about one interval after the third send.
        /// </summary>
        private Process_Message_Result Transact(bool Zaltazo, byte Device_ID, string Command, int Retries_Interval = 1000)
        {
            Process_Message_Result Result;

            Comm.Send_Command(Zaltazo, Device_ID, Command, 3, Retries_Interval);
            do
            {
                Thread.Sleep(10);
                Result = Comm.Poll();
            }
            while (Result.Message_Result == Comm_Transaction_Message_Result.UNKNOWN_TRANSACTION_RESULT || Result.Message_Result == Comm_Transaction_Message_Result.KEEP_WAITING_FOR_VALID_RESPONE);

            return Result;
        }

        [Fact]
        public void Version_Is_Read_Over_1Wire()
        {
            Assert.Equal("Version: 1.2.0.7", Transact(false, 1, Global_Functions.Get_Load_Version_Command()).Text_Result);
            // The Sent line is logged right after the first write, before any poll, so it comes
            // first.
            Assert.Equal("Sent: 30,1,1,0,AA", Log[0]);
        }

        [Fact]
        public void Settings_Load_Into_The_Struct_Over_Zaltazo()
        {
            Process_Message_Result Result = Transact(true, 1, Global_Functions.Get_Load_Settings_From_Device_Command());
            Global_Parameters_Struct Loaded = Comm.Device_Parameters;

            Assert.Equal("Sent: 153,1,\"CC\"", Log[0]);
            // The expected text is built from Comm.Device_Parameters, so the struct and the text
            // must come from the same seven bytes.
            Assert.Equal("Settings: " + string.Join(", ", Loaded.Total_Data_Bits, Loaded.Facility_Code_Start_Bit, Loaded.Facility_Code_Total_Data_Bits,
                Loaded.Facility_Code_Max_Length, Loaded.Data_Start_Bit, Loaded.Data_Total_Data_Bits, Loaded.Data_Max_Length), Result.Text_Result);
        }

        [Fact]
        public void Sent_Settings_Are_Held_By_The_Reader()
        {
            // Only three fields are set; the expected answer shows the others as 8, 3, 9, 16.
            Global_Parameters_Struct Sent = new Global_Parameters_Struct { Total_Data_Bits = 37, Facility_Code_Start_Bit = 2, Data_Max_Length = 10 };

            // Written over one protocol and read back over the other, so both must reach the same
            // stored settings.
            Transact(false, 1, Global_Functions.Get_Send_Settings_To_Device_Command(Sent));
            Assert.Equal("Settings: 37, 2, 8, 3, 9, 16, 10", Transact(true, 1, Global_Functions.Get_Load_Settings_From_Device_Command()).Text_Result);
            Assert.Equal(10, Comm.Device_Parameters.Data_Max_Length);
        }

        [Fact]
        public void Card_Data_Is_Shown_In_Hex()
        {
            Assert.Equal("Card Data: 01 02 A3 B4 C5 D6 E7 F8 09", Transact(true, 1, Global_Functions.Get_Load_Card_Data_From_Device_Command()).Text_Result);
        }

        [Fact]
        public void An_Unanswered_Command_Fails_After_Its_Sends()
        {
            // Device ID 7 draws no answer here; the 100 ms interval keeps the test near 300 ms.
            Process_Message_Result Result = Transact(false, 7, Global_Functions.Get_Load_Version_Command(), 100);

            Assert.Equal(Comm_Transaction_Message_Result.TRANSACTION_FAILED_STOP_DO_RETRIES, Result.Message_Result);
            Assert.Equal("No valid response from device", Result.Text_Result);
            Assert.Equal(3, Log.FindAll(Line => Line.StartsWith("Sent:")).Count);
        }

        [Fact]
        public void Parser_Refuses_Odd_Unknown_And_Short_Answers()
        {
            Incoming_Message_Parser Parser = new Incoming_Message_Parser();

            // Each answer must be refused; the protocol flag is chosen by the "153" prefix seen in
            // the Zaltazo frame above.
            foreach (string Answer in new[] { "30,1,AA0102000", "30,1,BB01020007", "30,1,AA010200", "153,1,CC1A0108030910" })
                Assert.False(Parser.Try_To_Process_Incoming_Message(new List<byte>(Encoding.ASCII.GetBytes(Answer)), Answer.StartsWith("153")));
        }
    }
}
