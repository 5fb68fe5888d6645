/*
 * Builds the monitor window in code and connects it to one HID_CardReader_Comm_Manager. Buttons
 * start a transaction through Send_To_Device. A 50 ms timer then calls Poll and logs any text
 * result. After a successful parameters read, it copies Comm.Device_Parameters into the seven
 * numeric fields. The fields are first filled from Settings.ini next to the executable and can be
 * written back with Save Settings. Sent and received lines reach the same log through
 * Comm.Log_Line.
 */
using System;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Windows.Forms;

namespace HID_CardReader_Monitor
{
    /// <summary>
    /// The main window, laid out in code: port, device ID and protocol, the seven card-format
    /// fields, the command buttons and the log.
    /// </summary>
    class Main_Form : Form
    {
        /// <summary>
        /// Label text for each field: index i here, Parameter_Fields[i], Get_Parameters offset i
        /// and the array in Set_Parameter_Fields must all name the same value.
        /// </summary>
        private static readonly string[] Parameter_Keys = { "TOTAL DATA BITS", "FACILITY CODE START BIT", "FACILITY CODE TOTAL DATA BITS", "FACILITY CODE MAX LENGTH", "DATA START BIT", "DATA TOTAL DATA BITS", "DATA MAX LENGTH" };

        internal ComboBox Port_Name_Combo = new ComboBox();
        internal Button Open_Close_Button = new Button();
        internal NumericUpDown Device_ID_Numeric = new NumericUpDown();
        internal CheckBox Zaltazo_Protocol_Check = new CheckBox();
        /// <summary>
        /// Filled in the constructor; each is capped at 255 so the byte casts in
        /// Get_Parameter_Fields stay in range.
        /// </summary>
        internal NumericUpDown[] Parameter_Fields = new NumericUpDown[7];
        internal TextBox Log_Text = new TextBox();
        internal HID_CardReader_Comm_Manager Comm = new HID_CardReader_Comm_Manager();
        /// <summary>
        /// A Windows Forms timer ticks on the UI thread, so Poll and the log writes need no
        /// cross-thread marshalling.
        /// </summary>
        private Timer Poll_Timer = new Timer();
        private string Settings_Path = Path.Combine(Application.StartupPath, "Settings.ini");

        public Main_Form()
        {
            Text = "HID CardReader Monitor";
            ClientSize = new Size(600, 560);

            //------------------------------
            //Port, Device ID And Protocol
            //------------------------------
            foreach (string Port_Name in SerialPort.GetPortNames())
            {
                // Names whose cleaned form is empty are dropped; the tests show "COM4 AT
                // Interface)" becoming "COM4" and "COM" becoming empty.
                string Fixed_Port_Name = Global_Functions.Get_Fixed_Port_Name(Port_Name);

                if (Fixed_Port_Name != "")
                    Port_Name_Combo.Items.Add(Fixed_Port_Name);
            }

            // Labels sit 3 px lower than their inputs so the text lines up with the boxes.
            Add_Control(new Label(), 10, 13, 80, "Port");
            Add_Control(Port_Name_Combo, 100, 10, 180, null);
            Add_Control(Open_Close_Button, 290, 9, 80, "Open").Click += Open_Close_Button_Click;
            Add_Control(new Label(), 10, 43, 80, "Device ID");
            // Capped at 255 for the byte cast in Send_To_Device.
            Add_Control(Device_ID_Numeric, 100, 40, 60, null).Maximum = 255;
            Device_ID_Numeric.Value = 1;
            Add_Control(Zaltazo_Protocol_Check, 180, 40, 150, "Zaltazo Protocol");

            //---------------------------
            //The Seven Card-Format Fields
            //---------------------------
            for (int i = 0; i < Parameter_Fields.Length; i++)
            {
                // Rows are 30 px apart, so the last field (i = 6) sits at y 260, just above the
                // buttons at 300.
                Add_Control(new Label(), 10, 83 + i * 30, 220, Parameter_Keys[i]);
                Parameter_Fields[i] = Add_Control(new NumericUpDown(), 240, 80 + i * 30, 60, null);
                Parameter_Fields[i].Maximum = 255;
            }

            //---------
            //Commands
            //---------
            Add_Control(new Button(), 10, 300, 110, "Get Version").Click += (s, e) => Send_To_Device(Global_Functions.Get_Load_Version_Command());
            Add_Control(new Button(), 125, 300, 110, "Load From Device").Click += (s, e) => Send_To_Device(Global_Functions.Get_Load_Settings_From_Device_Command());
            Add_Control(new Button(), 240, 300, 110, "Send To Device").Click += (s, e) => Send_To_Device(Global_Functions.Get_Send_Settings_To_Device_Command(Get_Parameter_Fields()));
            Add_Control(new Button(), 355, 300, 110, "Get Card Data").Click += (s, e) => Send_To_Device(Global_Functions.Get_Load_Card_Data_From_Device_Command());
            Add_Control(new Button(), 470, 300, 110, "Save Settings").Click += Save_Settings_Button_Click;

            //----
            //Log
            //----
            Add_Control(Log_Text, 10, 335, 580, null).Height = 215;
            Log_Text.Multiline = true;
            Log_Text.ReadOnly = true;
            Log_Text.ScrollBars = ScrollBars.Vertical;
            // Sends the manager's Sent and Received lines into this log.
            Comm.Log_Line = Add_Log_Line;

            //---------------------------------
            //Load The Settings File Into Fields
            //---------------------------------
            Global_Parameters_Struct Parameters = new Global_Parameters_Struct();

            // The fields are filled from Parameters whether or not the load succeeds; a failure
            // only adds a log line.
            if (APPLICATION_SETTINGS.Load_Application_Settings(ref Parameters, Settings_Path) == false)
                Add_Log_Line("The settings file could not be loaded: " + Settings_Path);
            Set_Parameter_Fields(Parameters);
            Add_Log_Line("Ready");

            // This also sets how finely retry intervals are kept, since Poll checks the time only
            // on a tick.
            Poll_Timer.Interval = 50;
            Poll_Timer.Tick += Poll_Timer_Tick;
            Poll_Timer.Start();
        }

        /// <summary>
        /// Every control gets height 23. Text is set only when one is given, and the control is
        /// returned as its own type so callers can chain Click or Maximum.
        /// </summary>
        private T Add_Control<T>(T New_Control, int X, int Y, int Width, string Text) where T : Control
        {
            New_Control.SetBounds(X, Y, Width, 23);
            if (Text != null)
                New_Control.Text = Text;
            Controls.Add(New_Control);

            return New_Control;
        }

        internal void Add_Log_Line(string Line)
        {
            // The time text and two spaces come first; the tests match it as dd:dd:dd:ddd.
            Log_Text.AppendText(Global_Functions.Get_Current_Time_As_String() + "  " + Line + Environment.NewLine);
        }

        private Global_Parameters_Struct Get_Parameter_Fields()
        {
            // Reuses Get_Parameters with start 0, so the field order is defined in one place.
            return HID_CardReader_Comm_Manager.Get_Parameters(Array.ConvertAll(Parameter_Fields, Field => (byte)Field.Value), 0);
        }

        private void Set_Parameter_Fields(Global_Parameters_Struct Values)
        {
            byte[] Field_Values = { Values.Total_Data_Bits, Values.Facility_Code_Start_Bit, Values.Facility_Code_Total_Data_Bits, Values.Facility_Code_Max_Length, Values.Data_Start_Bit, Values.Data_Total_Data_Bits, Values.Data_Max_Length };

            // Each value is 0 to 255, inside the field's range, so the Value setter does not
            // throw.
            for (int i = 0; i < Parameter_Fields.Length; i++)
                Parameter_Fields[i].Value = Field_Values[i];
        }

        internal void Open_Close_Button_Click(object sender, EventArgs e)
        {
            try
            {
                // PortName is changed only while the port is closed, because SerialPort rejects a
                // new name on an open port.
                if (Comm.Port.IsOpen)
                    Comm.Port.Close();
                else
                {
                    Comm.Port.PortName = Port_Name_Combo.Text;
                    Comm.Port.Open();
                }
                Add_Log_Line(Comm.Port.PortName + (Comm.Port.IsOpen ? " opened" : " closed"));
            }
            catch (Exception Ex)
            {
                // Any failure, such as an unknown port name, is logged rather than thrown.
                Add_Log_Line("Can't open port " + Port_Name_Combo.Text + ": " + Ex.Message);
            }
            // Set after the try so the caption follows the real port state even when opening
            // failed.
            Open_Close_Button.Text = Comm.Port.IsOpen ? "Close" : "Open";
        }

        private void Send_To_Device(string Command)
        {
            try
            {
                // Every command gets three sends 1000 ms apart; writing to a closed port throws
                // and is logged below.
                Comm.Send_Command(Zaltazo_Protocol_Check.Checked, (byte)Device_ID_Numeric.Value, Command, 3, 1000);
            }
            catch (Exception Ex)
            {
                Add_Log_Line("Can't send: " + Ex.Message);
            }
        }

        private void Poll_Timer_Tick(object sender, EventArgs e)
        {
            // Poll reads BytesToRead, which throws on a closed port, so ticks are ignored until
            // the port is opened.
            if (Comm.Port.IsOpen == false)
                return;

            Process_Message_Result Result = Comm.Poll();

            // Current_Message_Type belongs to the last parsed answer, so the fields change only
            // after a parameters read succeeds.
            if (Result.Message_Result == Comm_Transaction_Message_Result.TRANSACTION_SUCCSSESFULY_FINISHED && Comm.Parser.Current_Message_Type == HID_CardReader_Message_Types.GET_PARAMETERS_COMMAND)
                Set_Parameter_Fields(Comm.Device_Parameters);
            // Only polls that produced text are logged.
            if (Result.Text_Result != "")
                Add_Log_Line(Result.Text_Result);
        }

        private void Save_Settings_Button_Click(object sender, EventArgs e)
        {
            // Saves the values as they stand in the fields, not the last values read from the
            // device.
            APPLICATION_SETTINGS.Save_Application_Settings(Get_Parameter_Fields(), Settings_Path);
            Add_Log_Line("Settings saved to " + Settings_Path);
        }
    }
}
