/*
 * Sends text messages through the Twilio REST API and converts objects to and from XML text.
 * TwilioPhone reads its credentials and sender settings from application configuration when it is
 * constructed, falling back to literal defaults. Each send call initializes the shared Twilio
 * client before it creates a message. XML is a set of static helpers with no shared state.
 */
using System.Xml;
using System.Xml.Linq;
using System.IO;
using System.Xml.Serialization;
using System.Text;
using SELTARIX.Library.Classes;
using SELTARIX.Library;
using SELTARIX.Library.Extensions;

using Twilio;
using Twilio.Rest.Api.V2010.Account;
using Twilio.Types;
using Twilio.Clients;

namespace SELTARIX.Library
{
    public class TwilioPhone
    {
        /// <summary>
        /// Each setting is optional: a missing key yields null and the literal after ?? is used,
        /// while a key present with an empty value is kept as the empty string.
        /// </summary>
        public string AccountSID = AppSettings.Get("twilio_account_sid", required: false) ?? "TWILIO_ACCOUNT_SID";
        public string AuthToken = AppSettings.Get("twilio_auth_token", required: false) ?? "TWILIO_AUTH_TOKEN";
        public string MessagingServiceSID = AppSettings.Get("twilio_messaging_service_sid", required: false) ?? "TWILIO_MESSAGING_SERVICE_SID";
        /// <summary>
        /// Kept without a leading plus sign, because SendWhatsApp puts "whatsapp:+" in front of it.
        /// </summary>
        public string PhoneNumber = AppSettings.Get("twilio_phone_number", required: false) ?? "14155238886";

        public TwilioPhone()
        {
        }

        public void SendSMS(string phoneNumber, string body)
        {
            // TwilioClient.Init sets process-wide credentials, so calling it on every send makes
            // this instance's values the ones in effect.
            TwilioClient.Init(AccountSID, AuthToken);
            // The recipient is passed through the ToDialInternational extension with "0049" as its
            // argument. The sender is chosen by the messaging service SID, not by a From number.
            MessageResource.Create(
                new CreateMessageOptions(new PhoneNumber(phoneNumber.ToDialInternational("0049")))
                {
                    MessagingServiceSid = MessagingServiceSID,
                    Body = body
                }
            );
        }

        public void SendWhatsApp(string phoneNumber, string body)
        {
            TwilioClient.Init(AccountSID, AuthToken);
            MessageResource.Create(
                new CreateMessageOptions(new PhoneNumber("whatsapp:" + phoneNumber.ToDialInternational("0049")))
                {
                    // Both ends of the WhatsApp channel use the "whatsapp:" form, so the
                    // configured number gets "whatsapp:+" in front.
                    From = new PhoneNumber("whatsapp:+" + PhoneNumber),
                    Body = body
                }
            );
        }
    }

    public static class XML
    {
        public static CustomXElement DeserializeAnonym(string xml)
        {
            // The ToStream extension turns the text into a stream for parsing, and malformed XML
            // makes XDocument.Load throw.
            XDocument document = XDocument.Load(xml.ToStream());
            // The cast picks which CustomXElement constructor overload receives the null argument.
            return new CustomXElement((XElement)null, document);
        }

        public static string SerializeObject(object obj, Encoding enc)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                // CloseOutput is false so that disposing the writer leaves the MemoryStream open
                // for ToArray below.
                XmlWriterSettings settings = new XmlWriterSettings
                {
                    CloseOutput = false,
                    Encoding = enc,
                    OmitXmlDeclaration = false,
                    Indent = true
                };
                // The writer must be disposed, and so flushed, before the stream is read, and
                // ending this using block first guarantees that.
                using (XmlWriter writer = XmlWriter.Create(stream, settings))
                {
                    XmlSerializer serializer = new XmlSerializer(obj.GetType());
                    serializer.Serialize(writer, obj);
                }
                // The encoding's preamble, when written, decodes to U+FEFF at the start of the
                // text, and TrimStart removes it.
                return enc.GetString(stream.ToArray()).TrimStart('\uFEFF');
            }
        }
    }
}
