/*
 * Holds and checks the classification that SkillEffect.Build dispatches on: target, operation,
 * reference, key and execute kind. The string constructor parses enum names and fills missing ones
 * with defaults, then the enum constructor stores them and checks that an execute kind is not
 * combined with a key or a reference.
 */
using System;

namespace Maiden.Skill
{
    public class SkillEffectType
    {
        public Maiden.Status.BattleStatus.ChildType target { get; private set; }
        public SkillEffectOperationType operation { get; private set; }
        public SkillEffectOperationReferenceType operation_reference { get; private set; }
        public string target_variable_key { get; private set; }
        public SkillEffectExecuteType execute { get; private set; }

        public SkillEffectType(Maiden.Status.BattleStatus.ChildType target, SkillEffectOperationType operation, SkillEffectOperationReferenceType operation_reference, string target_variable_key, SkillEffectExecuteType execute)
        {
            this.target = target;
            this.operation = operation;
            this.operation_reference = operation_reference;
            this.target_variable_key = target_variable_key;
            this.execute = execute;
            Validate();
        }

        /// <summary>
        /// Enum.Parse is case-sensitive and throws ArgumentException for an unknown name and
        /// ArgumentNullException for a null target. A missing operation becomes execute, a missing
        /// reference or execute becomes none, and target_variable_key may stay null.
        /// </summary>
        public SkillEffectType(string target, string operation, string operation_reference, string target_variable_key, string execute)
            : this((Maiden.Status.BattleStatus.ChildType)Enum.Parse(typeof(Maiden.Status.BattleStatus.ChildType), target),
                  (SkillEffectOperationType)Enum.Parse(typeof(SkillEffectOperationType), operation ?? SkillEffectOperationType.execute.ToString()),
                  (SkillEffectOperationReferenceType)Enum.Parse(typeof(SkillEffectOperationReferenceType), operation_reference ?? SkillEffectOperationReferenceType.none.ToString()),
                  target_variable_key,
                  (SkillEffectExecuteType)Enum.Parse(typeof(SkillEffectExecuteType), execute ?? SkillEffectExecuteType.none.ToString()))
        {
        }

        /// <summary>
        /// This changes the key in place, so calling it twice on the same instance adds the prefix
        /// twice.
        /// </summary>
        public void AddKeyPrefix(string prefix)
        {
            target_variable_key = prefix + target_variable_key;
        }

        /// <summary>
        /// Operation is not checked here, so, for example, set with reference none passes this
        /// check and is rejected later by Build.
        /// </summary>
        private void Validate()
        {
            if (execute != SkillEffectExecuteType.none && target_variable_key != null)
            {
                throw new InvalidOperationException(string.Format("executeとtarget_variable_keyは同時に使用できません", this));
            }
            if (execute != SkillEffectExecuteType.none && operation_reference != SkillEffectOperationReferenceType.none)
            {
                throw new InvalidOperationException(string.Format("operation_referenceは同時に使用できません", this));
            }
        }

        public override string ToString()
        {
            // Execute types are described by their action; the others by their key and reference.
            if (execute != SkillEffectExecuteType.none)
            {
                return string.Format("{0}に{2}をする効果", target.ja(), operation.ja(), execute.ja());
            }
            return string.Format("{0}の{3}を{2}だけ{1}する効果", target.ja(), operation.ja(), operation_reference.ja(), target_variable_key);
        }
    }
}
