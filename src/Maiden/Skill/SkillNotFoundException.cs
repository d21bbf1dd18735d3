/*
 * Declares an exception subclass whose constructors only forward to the base Exception
 * constructors.
 */
namespace Maiden.Skill
{
    using System;

    public class SkillNotFoundException : Exception
    {
        public SkillNotFoundException()
        {
        }

        /// <summary>
        /// Omitting innerException passes null, so a message alone is enough.
        /// </summary>
        public SkillNotFoundException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
