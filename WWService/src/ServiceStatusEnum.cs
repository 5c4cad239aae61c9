/*
 * Connection states of a port listener; Processing needs Connected.
 */
namespace WWService
{

    enum ServiceStatusEnum
    {
        Initialize,
        Listen,
        Connected,
        OnError,
        Stopped,
        Disconnected
    }

}
