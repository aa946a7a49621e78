/*
 * Outcome of an update-server request. TCPService parses the reply's first field into it by member
 * name and uses three Error_ members for its own failures.
 */
namespace SolneNo.UpdateCheck.UpdateControl.Util
{
    public enum UpdateServerResult
    {
        OK,
        OK_Delay,
        Not_Set,
        Success_No_Update,
        Error_Process_Packet00,
        Error_Unknown_Update_Server,
        Error_Recevie_Packet,
        Error_Send_Packet,
        Error_Fail_Protocol_Initialize,
        Error_Dissconnect_Network,
        Error_Bad_Serial,
        Error_Bad_Serial_OR_Key,
        Error_User_Full,
        Error_Invalid_Xml_Config
    }
}
