namespace HID_CardReader_Monitor
{
    /// <summary>
    /// The numeric values are fixed as marked; success may be any value other than 0, 3 or 5.
    /// </summary>
    public enum Comm_Transaction_Message_Result
    {
        UNKNOWN_TRANSACTION_RESULT = 0,          //Must be 0 (When Appilcation Start)
        TRANSACTION_SUCCSSESFULY_FINISHED = 1,   //Any Number Except 0, 3 or 5
        TRANSACTION_FAILED_STOP_DO_RETRIES = 3, //Must be 3
        KEEP_WAITING_FOR_VALID_RESPONE = 5       //Must be 5
    }
}
