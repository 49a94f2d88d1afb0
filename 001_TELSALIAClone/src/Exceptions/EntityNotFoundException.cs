/*
 * Exception subclass passing its message to the base; callers can catch it by type.
 */
using System;

namespace TELSALIA.Clone.Exceptions
{
	public class EntityNotFoundException : Exception
	{
		public EntityNotFoundException(string message) : base(message)
		{

		}
	}
}
