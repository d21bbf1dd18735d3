/*
 * Exception subclass with no state of its own; when the inner exception is omitted, null is passed
 * to the base.
 */
using System;

namespace Maiden.Script
{
	public class ScriptEntryElementNotFoundException: Exception
	{
		public ScriptEntryElementNotFoundException()
		{
		}

		public ScriptEntryElementNotFoundException(string message, Exception innerException=null): base(message, innerException)
		{
		}
	}
}
