namespace Maiden.Skill
{
    /// <summary>
    /// The action an execute effect runs: the names match the "execute" words of the skill data.
    /// </summary>
    public enum SkillEffectExecuteType
    {
        [ja("なし")]
        none,
        [ja("攻撃")]
        attack
    }
}
