/*
 * Prepares a mail through the MAPI helper, adds the attachments and recipients, and then shows it
 * with SendMailPopup.
 */
using System;
using System.Text;

namespace SELTARIX.Components.Classes
{
	public static class MailToHandler
	{
		public const string SupportMailAddress = "support@helpdesk.example";
		/// <summary>
		/// The mail goes only to SupportMailAddress. The attachments must be non-null, and the body
		/// gets a "Details" heading only when message is non-empty.
		/// </summary>
		public static void SendSupport(string subject, string message, string[] attachments)
		{
			SELTARIX.Library.MAPI.MAPI mail = new SELTARIX.Library.MAPI.MAPI();
			foreach (string f in attachments)
				mail.AddAttachment(f);
			StringBuilder text = new StringBuilder();
			if (!String.IsNullOrEmpty(message))
			{
				text.AppendLine("Details");
				text.AppendLine(message);
			}
			mail.AddRecipientTo(SupportMailAddress);
			mail.SendMailPopup(subject, text.ToString());
		}

		public static void Send(string[] attachments, string title, string recipient, string body)
		{
			SELTARIX.Library.MAPI.MAPI mail = new SELTARIX.Library.MAPI.MAPI();
			if (attachments != null)
				foreach (string f in attachments)
					mail.AddAttachment(f);
			StringBuilder text = new StringBuilder();
			text.AppendLine(body);
			// Several recipients are separated by ';' and each one is added on its own. A null or
			// empty recipient adds none.
			if (!String.IsNullOrEmpty(recipient))
				foreach (string s in recipient.Split(';'))
					mail.AddRecipientTo(s);
			mail.SendMailPopup(title, text.ToString());
		}
	}
}
