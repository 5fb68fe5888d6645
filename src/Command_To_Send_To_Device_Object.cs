/*
 * Bundles a command string to send with how many times to retry it and the interval between
 * retries; the constructor only copies the three values.
 */
namespace HID_CardReader_Monitor
{
    public class Command_To_Send_To_Device_Object
    {
        public string Data;
        public int    Total_Retries_To_Send_Command;
        public int    Send_Retries_Time_Interval;

        public Command_To_Send_To_Device_Object(string _Data, int _Total_Retries_To_Send_Command, int _Send_Retries_Time_Interval)
        {
            Data = _Data;
            Total_Retries_To_Send_Command = _Total_Retries_To_Send_Command;
            Send_Retries_Time_Interval = _Send_Retries_Time_Interval;
        }
    }
}
