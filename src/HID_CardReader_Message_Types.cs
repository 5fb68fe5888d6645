/*
 * Message type codes, each sent or received as the first byte of a hex-encoded command or reply.
 */
namespace HID_CardReader_Monitor
{
    public enum HID_CardReader_Message_Types
    {
        INVALID_MESSAGE_TYPE = 0,
        ACK_MESSAGE_TYPE     = 0xFF,
        VERSION_REQUEST_COMMAND = 0xAA,
        SET_PARAMETERS_COMMAND = 0xBB,
        GET_PARAMETERS_COMMAND = 0xCC,
        GET_CARD_ROW_DATA_COMMAND = 0xDD
    }
}
