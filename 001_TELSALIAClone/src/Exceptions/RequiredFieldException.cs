/*
 * Exception subclass passing its message to the base; callers can catch it by type.
 */
using System;

namespace TELSALIA.Clone.Exceptions
{
	public class RequiredFieldException : Exception
	{
		public RequiredFieldException(string message) : base(message)
		{

		}
	}
}
