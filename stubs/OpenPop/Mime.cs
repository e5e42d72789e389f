// Stand-in for OpenPop.NET's MIME classes (OpenPop.Mime, OpenPop.Mime.Header): the members
// EmailToIncident calls, read from MimeKit's parsed message.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MimeKit;
using MimeKit.Utils;
using OpenPop.Mime.Header;

namespace OpenPop.Mime.Header
{
    public class RfcMailAddress
    {
        public RfcMailAddress(string address) { Address = address; }
        public string Address { get; }
    }

    public class MessageHeader
    {
        public MessageHeader(HeaderList headers)
        {
            Subject = headers[HeaderId.Subject];
            var from = headers[HeaderId.From];
            var mailbox = from != null && InternetAddressList.TryParse(from, out var list) ? list.Mailboxes.FirstOrDefault() : null;
            From = mailbox == null ? null : new RfcMailAddress(mailbox.Address);
            var date = headers[HeaderId.Date];
            DateSent = date != null && DateUtils.TryParse(date, out var sent) ? sent.LocalDateTime : DateTime.MinValue;
        }

        public string Subject { get; }
        public DateTime DateSent { get; }
        public RfcMailAddress From { get; }
    }
}

namespace OpenPop.Mime
{
    public class MessagePart
    {
        readonly MimePart part;
        internal MessagePart(MimePart part) { this.part = part; }

        public string FileName => part.FileName;

        /// <summary>
        /// Only a text part can be read here, and any other part throws InvalidCastException.
        /// OpenPop decodes any part's body with its charset.
        /// </summary>
        public string GetBodyAsText() => ((TextPart)part).Text;

        // Writes the decoded content.
        public void Save(FileInfo file)
        {
            using (var stream = file.Create())
                part.Content.DecodeTo(stream);
        }
    }

    public class Message
    {
        readonly MimeMessage message;

        public Message(MimeMessage message)
        {
            this.message = message;
            Headers = new MessageHeader(message.Headers);
        }

        public MessageHeader Headers { get; }

        public MessagePart FindFirstPlainTextVersion() => FindText("plain");

        public MessagePart FindFirstHtmlVersion() => FindText("html");

        MessagePart FindText(string subtype)
        {
            var part = message.BodyParts.OfType<TextPart>().FirstOrDefault(p => !p.IsAttachment && p.ContentType.IsMimeType("text", subtype));
            return part == null ? null : new MessagePart(part);
        }

        public List<MessagePart> FindAllAttachments() =>
            message.BodyParts.OfType<MimePart>().Where(p => p.IsAttachment || p.FileName != null).Select(p => new MessagePart(p)).ToList();

        // Writes the whole message (RFC 822).
        public void Save(FileInfo file) => message.WriteTo(file.FullName);
    }
}
