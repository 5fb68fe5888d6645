/*
 * Pairs a transaction outcome code with a text message; a new instance starts as unknown with
 * empty text.
 */
namespace HID_CardReader_Monitor
{
    class Process_Message_Result
    {
        public Comm_Transaction_Message_Result Message_Result;
        public string Text_Result;

        public Process_Message_Result()
        {
            Message_Result = Comm_Transaction_Message_Result.UNKNOWN_TRANSACTION_RESULT;
            Text_Result = "";
        }
    }
}
