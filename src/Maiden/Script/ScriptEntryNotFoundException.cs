/*
 * Plain Exception subclass whose constructors only forward a message and an optional inner
 * exception to the base.
 */
using System;

namespace Maiden.Script
{
	public class ScriptEntryNotFoundException: Exception
	{
		public ScriptEntryNotFoundException()
		{
		}

		public ScriptEntryNotFoundException(string message, Exception innerException=null): base(message, innerException)
		{
		}
	}
}
