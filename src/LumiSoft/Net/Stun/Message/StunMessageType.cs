/*
 * STUN message type codes: the low digit picks binding (1) or shared secret (2), adding 0x0100
 * marks a response, and adding 0x0110 marks an error response.
 */
namespace LumiSoft.Net.Stun.Message
{
    public enum StunMessageType
    {
        BindingRequest                 = 0x0001,
        BindingResponse                = 0x0101,
        BindingErrorResponse           = 0x0111,
        SharedSecretRequest            = 0x0002,
        SharedSecretResponse           = 0x0102,
        SharedSecretErrorResponse      = 0x0112,
    }
}
