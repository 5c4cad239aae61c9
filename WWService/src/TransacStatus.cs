/*
 * Lifecycle states of a transaction, reported to clients by name and code.
 */
namespace WWService
{
    
    public enum TransacStatus { 
        Waiting, 
        OnTerminal, 
        Ok, 
        Error, 
        OkMsg , 
        Cancelled ,
        Initialize, 
        TerminalDisconnected, 
        TerminalReconnected
    }

}
