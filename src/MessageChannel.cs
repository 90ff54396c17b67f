/// <summary>
/// Names the message channels; NUMBER_OF_CHANNELS is the count of the others, 2.
/// </summary>
public enum MessageChannel
{
    BROADCAST_CHANNEL,
    ENEMIES_CHANNEL,
    NUMBER_OF_CHANNELS
}
