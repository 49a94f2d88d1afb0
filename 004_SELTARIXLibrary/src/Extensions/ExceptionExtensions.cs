/*
 * Walks an exception's InnerException chain to join all messages, to find the first exception of a
 * given type, and to spot optimistic-concurrency failures by matching message text in German and
 * English.
 */
using System;
using System.Text;

namespace SELTARIX.Library.Extensions
{
    public static class ExceptionExtensions
    {
        public static string GetAllMessages(this Exception e, bool withstacktrace = false)
        {
            var result = new StringBuilder();

            while (e != null)
            {
                // The separator goes in only between entries, never before the first message.
                if (result.Length > 0) result.Append(" - ");

                result.Append(e.Message);

                // The stack trace is appended right after the message with no separator.
                if (withstacktrace) result.Append(e.StackTrace);

                e = e.InnerException;
            }

            return result.ToString();
        }


        public static T Get<T>(this Exception e) where T : Exception
        {
            while (e != null)
            {
                // The is test also matches derived types, and the outermost match in the chain is
                // returned.
                if (e is T res) return res;

                e = e.InnerException;
            }

            return null;
        }

        public static bool Is<T>(this Exception e) where T : Exception => Get<T>(e) != null;


        public static bool IsOptimisticConcurrency(this Exception e)
        {
            // Lowercasing makes the substring checks ignore case; only these three phrases are
            // recognised.
            var messages = e.GetAllMessages().ToLower();

            return messages.Contains("optimistischen parallelitätsausnahmen") ||
                messages.Contains("optimisticconcurrency") ||
                   messages.Contains("optimistic concurrency");
        }
    }
}
