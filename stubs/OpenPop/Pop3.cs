// Stand-in for OpenPop.NET's POP3 client (OpenPop.Pop3): the members EmailToIncident calls,
// done by MailKit's Pop3Client. Message numbers are 1-based as the caller uses them.
using System;
using System.Collections.Generic;
using System.Linq;
using MailKit.Security;
using OpenPop.Mime;
using OpenPop.Mime.Header;

namespace OpenPop.Pop3
{
    public enum AuthenticationMethod { UsernameAndPassword }

    public class Pop3Client : IDisposable
    {
        readonly MailKit.Net.Pop3.Pop3Client client = new MailKit.Net.Pop3.Pop3Client();

        public void Connect(string hostname, int port, bool useSsl) =>
            client.Connect(hostname, port, useSsl ? SecureSocketOptions.SslOnConnect : SecureSocketOptions.None);

        // USER/PASS login: with no SASL mechanism left to try, MailKit sends USER and PASS.
        public void Authenticate(string username, string password, AuthenticationMethod authenticationMethod)
        {
            client.AuthenticationMechanisms.Clear();
            client.Authenticate(username, password);
        }

        public int GetMessageCount() => client.Count;

        public List<string> GetMessageUids() => client.GetMessageUids().ToList();

        public MessageHeader GetMessageHeaders(int messageNumber) =>
            new MessageHeader(client.GetMessageHeaders(messageNumber - 1));

        public Message GetMessage(int messageNumber) => new Message(client.GetMessage(messageNumber - 1));

        public void Disconnect()
        {
            if (client.IsConnected)
                client.Disconnect(true);
        }

        public void Dispose()
        {
            Disconnect();
            client.Dispose();
        }
    }
}
