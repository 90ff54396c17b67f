public enum MessageType
{
    NO_MESSAGE
}
