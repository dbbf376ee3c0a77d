/*
 * One pipe frame: a command plus payload bytes; a null obj is sent as length 0 and read back as an
 * empty array.
 */
namespace RemoteStudioComm
{
    public class Message
    {
        public RemoteStudioCommand command;

        //payload made by RemoteStudioClient.ObjectToByteArray
        public byte[] obj;

        public Message(RemoteStudioCommand command, byte[] obj)
        {
            this.command = command;
            this.obj = obj;
        }
    }
}
