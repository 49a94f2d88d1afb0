using System;
using System.Net;
using System.Net.Mail;
using System.IO;
using System.Linq;
using SELTARIX.Locale;

namespace SELTARIX.Library
{
    /// <summary>
    /// Zur Vereinfachung wurde diese Klass "GMail" genannt, sie funktioniert aber mit allen Smpt Servern
    /// </summary>
    public class GMail
    {
        /// <summary>
        /// Die Server-Adresse. Sie wird auf smtp.gmail.com voreingestellt. Man kann sie manuell oder 
        /// über das lokale Feld localServer ändern.
        /// </summary>
        public static string Server = "smtp.gmail.com";
        /// <summary>
        /// When this is set, it overrides the static Server for this instance only, because Send
        /// uses localServer ?? Server.
        /// </summary>
        public string localServer;
        /// <summary>
        /// Die Portadresse. Sie wird auf den Standardport 25 voreingestellt.
        /// Man kann sie manuell oder mit einem anderen Konstruktor ändern.
        /// </summary>
        public short Port = 25;
        /// <summary>
        /// Der Benutzername, der auf dem Server akzeptiert wird.
        /// Man kann ihn manuell ändern oder einen Konstruktor dafür benutzen.
        /// </summary>
        public string Username = "mailuser";
        /// <summary>
        /// Das Passwort des angegebene Benutzernamens.
        /// Man kann das manuell ändern oder einen Konstruktor dafür benutzen.
        /// </summary>
        public string Password = "<password>";
        /// <summary>
        /// Holds the message for the whole instance; recipients and attachments accumulate until
        /// ClearRecipients or a new instance.
        /// </summary>
        MailMessage content;
        string error = "";
        /// <summary>
        /// Baut den Konstruktor der Email und der Mailklasse auf.
        /// </summary>
        /// <param name="senderAddress">Die Absender Adresse die im Empfang Angezeigt wird</param>
        /// <param name="senderName">Der von ihnen angegebene Absender Name</param>
        /// <param name="subject">Der Betreff mit dem die Mail geschickt werden soll</param>
        /// <param name="body">Der Inhalt der Mail</param>
        public GMail(string senderAddress, string senderName, string subject
            , string body)
        {
            content = new MailMessage();
            content.From = new MailAddress(senderAddress, senderName);
            content.Subject = subject;
            content.Body = body;
            content.IsBodyHtml = true;
            // Asks the server for a delivery notice only when delivery fails.
            content.DeliveryNotificationOptions = DeliveryNotificationOptions.OnFailure;
        }
        /// <summary>
        /// DEn Konstruktor mit drei zusätzlichen Werten, Port, User, Passwort. Es ist ratsam DIeses Verfahren zu nutzen falls Sie mehrere Nutzer Angebundene haben für unterschiedliche Mails.
        /// Bitte achtenm Sie darauf das Sie die nacheinanderfolge der Parameter nicht ändern!
        /// </summary>
        /// <param name="senderAddress">Die Absender Adresse die im Empfang Angezeigt wird</param>
        /// <param name="senderName">Der von ihnen angegebene Absender Name</param>
        /// <param name="subject">Der Betreff mit dem die Mail geschickt werden soll</param>
        /// <param name="body">Der Inhalt der Mail</param>
        /// <param name="senderPort"></param>
        /// <param name="senderUsername"></param>
        /// <param name="senderPassword"></param>
        public GMail(string senderAddress, string senderName, string subject
            , string body,short senderPort, string senderUsername, string senderPassword)
        {
            Port = senderPort;
            Username = senderUsername;
            Password = senderPassword;
            content = new MailMessage();
            content.From = new MailAddress(senderAddress, senderName);
            content.Subject = subject;
            content.Body = body;
            content.IsBodyHtml = true;
            content.DeliveryNotificationOptions = DeliveryNotificationOptions.OnFailure;
        }
        /// <summary>
        /// Gibt die Adressen der ersten count Empfänger als kommagetrennte Liste zurück.
        /// </summary>
        public string GetRecipients(int count)
        {
            // This local shadows the error field, so calling GetRecipients leaves Error unchanged.
            string error = "";
            // count above the number of To recipients is capped; count 0 or below returns "".
            for(int i = 0; i < Math.Min(count, content.To.Count); i++)
            {
                error = Strings.strCombine(error, content.To[i].Address,", ");
            }
            return error;
        }
        /// <summary>
        /// Gibt uns Drübder die möglichkeit unseren Content Rückgabe zu übergeben oder unter bestimmten Bedingungen zu Manipulieren.
        /// </summary>
        public MailMessage Content
        {
            get
            {
                return content;
            }
        }
        /// <summary>
        /// Fügt in der Lokalen instanz die Adressen des Empfängers hinzu bzw. der Empfänger.
        /// </summary>
        public void AddRecipientTo(string value)
        {
            // Skips only the exact empty string. Whitespace or a malformed address reaches
            // MailAddressCollection.Add and can throw there.
            if(value != "")
            content.To.Add(value);
        }
        /// <summary>
        /// Fügt in der Lokalen instanz die Adressen des zweiten Empfängers hinzu bzw. der Empfänger.
        /// </summary>
        public void AddRecipientBcc(string value)
        {
            if (value != "")
                content.Bcc.Add(value);
        }
        /// <summary>
        /// Clears all Adressses.
        /// </summary>
        public void ClearRecipients()
        {
            content.Bcc.Clear();
            content.To.Clear();
        }
        /// <summary>
        /// Fügt in der Lokalen instanz ein Attachment hinzu. Sollte der Wert nicht leer sein(""). Falls er leer bleibt wird kein attachment hinzugefügt da das Programm unter umständen(oder wahrscheinlich) ansonsten eine Exception wirft.
        /// Daratobar sie mit Ausnahmen arbeiten wollen macht es ein try{} catch{} Block um diese zu verarbeiten.
        /// </summary>
        public void AddAttachment(string value)
        {
            // value is treated as a file path; Attachment opens the file now, so a missing file
            // throws here, not in Send.
            if (value != "")
                content.Attachments.Add(new Attachment(value));
        }
        /// <summary>
        /// Fügt in der Lokalen instanz ein Attachment hinzu. 
        /// </summary>
        public void AddAttachment(Stream value, string name)
        {
            // The stream is read when Send runs, so it must stay open until then.
            content.Attachments.Add(new Attachment(value,name));
        }
        /// <summary>
        /// Nimmt den übergebenen string als inhalt für eine HTML formatierte seite an. Alles was gefieln soll muss Html Text sein. 
        /// </summary>
        /// <param name="content">Der angebende Content wird in eine html umgewandelt</param>
        /// <returns></returns>
        public static String makeHtmlBody(String content)
        {
            // Wraps content without any escaping, so content has to be valid HTML already.
            return "<html xmlns=\"http://www.w3.org/1999/xhtml\"><head><style type=\"text/css\">body {font: 12px calibri, arial, verdana, sans-serif;color: #8d8b8b;line-height: 170%;text-decoration:none;}</style></head><body bgcolor=\"#FFFFFF\">" + content + "</body></html>";
        }
        /// <summary>
        /// Sendet einen Email die von der Lokalen Instanz beschrieben wird.
        /// </summary>
        /// <returns></returns>
        public bool Send()
        {
            var error = "";
            return Send(ref error);
        }
        /// <summary>
        /// Sendet einen Email die von der Lokalen Instanz beschrieben wird.
        /// </summary>
        /// <param name="error">Der Error Return Parameter wird auf die letzte recognized exception beschreiben sodass Sie z.B. im Projekt einen Diagnostic Report drauß ziehen können.</param>
        /// <returns></returns>
        public bool Send(ref string error)
        {
            // The error is reset on every call, so Error always reflects the last Send only.
            this.error = "";
            try
            {
                SmtpClient smtpClient = new SmtpClient(localServer ?? Server, Port);
                smtpClient.DeliveryMethod = SmtpDeliveryMethod.Network;
                smtpClient.Credentials = new NetworkCredential(Username, Password);
                // Timeout is in milliseconds: 10 * 1000 gives 10 seconds.
                smtpClient.Timeout = 10 * 1000;
                // SSL is always enabled, so the server on Port must accept it.
                smtpClient.EnableSsl = true;
                smtpClient.Send(content);
            }
            catch(Exception ex)
            {
                // The full exception text, including the stack trace, is stored; success is
                // defined as this staying "".
                this.error = ex.ToString();
            }
            error = this.error;

            return this.error =="";
        }
        /// <summary>
        /// Gibt uns die Möglichkeit per Html auf dieser Seite zu schreiben.
        /// </summary>
        public bool IsHtml
        {
            get
            {
                return content.IsBodyHtml;
            }
            set
            {
                content.IsBodyHtml = value;
            }
        }
        /// <summary>
        /// Gibt uns wenn wir sie haben die fehlermeldungen zurück.
        /// </summary>
        public string Error
        {
            get
            {
                return error;
            }
        }
        /// <summary>
        /// Diese Funktion kann auch als extra Wert benutzt werden und für bestimmte mails die gleichen informationen (kaufanfrage z.B.) an nochmal Zwei Personen zu schicken.
        /// STechnisch sendet sie ne email.
        /// </summary>
        /// <param name="senderAddress">Die Absender Adresse die im Empfang Angezeigt wird</param>
        /// <param name="senderName">Der von ihnen angegebene Absender Name</param>
        /// <param name="recipientTo">Die zweite Adresse(oder erste) wo sie die mail hinschicken wollen.</param>
        /// <param name="subject">Der Betreff der neune Mail</param>
        /// <param name="body">Der Body, also inhalt der Mail</param>
        /// <param name="error">Gibt uns evtl auftretenden Error zurück</param>
        /// <returns></returns>
        public static bool sendMail(string senderAddress, string senderName, string recipientTo, string subject
            , string body,ref String error)
        {
            return sendMail(senderAddress, senderName, recipientTo, "", subject, body, ref error);
        }
        /// <summary>
        /// Diese Funktion kann auch als extra Wert benutzt werden und für bestimmte mails die gleichen informationen (kaufanfrage z.B.) an nochmal Zwei Personen zu schicken.
        /// STechnisch sendet sie ne email.
        /// </summary>
        /// <param name="senderAddress">Die Absender Adresse die im Empfang Angezeigt wird</param>
        /// <param name="senderName">Der von ihnen angegebene Absender Name</param>
        /// <param name="recipientTo">Die zweite Adresse(oder erste) wo sie die mail hinschicken wollen.</param>
        /// <param name="recipientBcc">Die  Adresse(oder erste), nur bei TO leer BCC gefüllt, erste)</param>
        /// <param name="subject">Der Betreff der neune Mail</param>
        /// <param name="body">Der Body, also inhalt der Mail</param>
        /// <param name="error">Gibt uns evtl auftretenden Error zurück</param>
        /// <returns></returns>
        public static bool sendMail(string senderAddress, string senderName, string recipientTo, string recipientBcc ,string subject
            , string body, ref String error)
        {
            return sendMail(senderAddress, senderName, recipientTo, recipientBcc, subject, body, true, ref error);
        }
        /// <summary>
        /// Diese Funktion kann auch als extra Wert benutzt werden und für bestimmte mails die gleichen informationen (kaufanfrage z.B.) an nochmal Zwei Personen zu schicken.
        /// STechnisch sendet sie ne email.
        /// </summary>
        /// <param name="senderAddress">Die Absender Adresse die im Empfang Angezeigt wird</param>
        /// <param name="senderName">Der von ihnen angegebene Absender Name</param>
        /// <param name="recipientTo">Die zweite Adresse(oder erste) wo sie die mail hinschicken wollen.</param>
        /// <param name="recipientBcc">Die  Adresse(oder erste), nur bei TO leer BCC gefüllt, erste)</param>
        /// <param name="subject">Der Betreff der neune Mail</param>
        /// <param name="body">Der Body, also inhalt der Mail</param>
        /// <param name="isHTML">Gibt uns die möglichkeit hier direkt ein html so wie im anderen Pfad als string zu schreiben.</param>
        /// <param name="error">Gibt uns evtl auftretenden Error zurück</param>
        /// <returns></returns>
        public static bool sendMail(string senderAddress, string senderName, string recipientTo, string recipientBcc, string subject
            , string body,bool isHTML, ref String error)
        {
            return sendMail(senderAddress, senderName, recipientTo, recipientBcc, subject, body , isHTML, "", ref error);
        }
        /// <summary>
        /// Diese Funktion kann auch als extra Wert benutzt werden und für bestimmte mails die gleichen informationen (kaufanfrage z.B.) an nochmal Zwei Personen zu schicken.
        /// STechnisch sendet sie ne email.
        /// </summary>
        /// <param name="senderAddress">Die Absender Adresse die im Empfang Angezeigt wird</param>
        /// <param name="senderName">Der von ihnen angegebene Absender Name</param>
        /// <param name="recipientTo">Die zweite Adresse(oder erste) wo sie die mail hinschicken wollen.</param>
        /// <param name="recipientBcc">Die  Adresse(oder erste), nur bei TO leer BCC gefüllt, erste)</param>
        /// <param name="subject">Der Betreff der neune Mail</param>
        /// <param name="body">Der Body, also inhalt der Mail</param>
        /// <param name="isHTML">Gibt uns die möglichkeit hier direkt ein html so wie im anderen Pfad als string zu schreiben.</param>
        /// <param name="error">Gibt uns evtl auftretenden Error zurück</param>
        /// <returns></returns>
        public static bool sendMail(string senderAddress, string senderName, string recipientTo, string recipientBcc, string subject
            , string body, bool isHTML, string attachments, ref String error)
        {
            error = "";
            char[] split = ";".ToCharArray();
            string[] splits;
            GMail email = new GMail(senderAddress,  senderName,  subject, body);
            // With an empty To, the Bcc addresses are all added as To recipients and no Bcc is
            // set.
            email.IsHtml = isHTML;
            if (recipientTo == "")
            {
                // Addresses are separated by ';'. Empty entries, for example from a trailing ';',
                // are skipped by AddRecipientTo and AddRecipientBcc.
                splits = recipientBcc.Split(split);
                for (int i = 0; i < splits.Count(); i++)
                {
                    email.AddRecipientTo(splits[i]);
                }
            }
            else
            {
                splits = recipientTo.Split(split);
                for (int i = 0; i < splits.Count(); i++)
                {
                    email.AddRecipientTo(splits[i]);
                }
                if (recipientBcc != "")
                {
                    splits = recipientBcc.Split(split);
                    for (int i = 0; i < splits.Count(); i++)
                    {
                        email.AddRecipientBcc(splits[i]);
                    }
                }
            }
            if (attachments != "")
            {
                // Attachment paths are separated by ';' as well.
                splits = attachments.Split(split);
                for (int i = 0; i < splits.Count(); i++)
                {
                    email.AddAttachment(splits[i]);
                }
            }
            bool result = email.Send();
            // error is filled only on failure; it was already set to "" at the start.
            if (!result) error = email.Error;
            return result;
        }
        /// <summary>
        /// Gibt uns die Möglichkeit den Betreff einzusehen bzw zu ändern.
        /// </summary>
        public string Subject
        {
            get
            {
                return content.Subject;
            }
            set
            {
                content.Subject = value;
            }
        }
    }
}
