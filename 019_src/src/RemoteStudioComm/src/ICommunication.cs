/*
 * Contracts for pipe-based communication: every endpoint starts and stops, servers report messages
 * and client connect/disconnect through events, and internal clients send a command with a byte
 * payload asynchronously.
 */
using System;
using System.Threading.Tasks;

namespace RemoteStudioComm
{
    public interface ICommunication
    {
        void Start();
        void Stop();
    }

    public interface ICommunicationServer : ICommunication
    {
        event EventHandler<MessageReceivedEventArgs> MessageReceivedEvent;

        event EventHandler<ClientConnectedEventArgs> ClientConnectedEvent;

        event EventHandler<ClientDisconnectedEventArgs> ClientDisconnectedEvent;

        string ServerId { get; }
    }


    internal interface ICommunicationClient : ICommunication
    {
        Task<TaskResult> SendMessage(RemoteStudioCommand command, byte[] data);
    }


}
