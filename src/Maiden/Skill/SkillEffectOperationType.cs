namespace Maiden.Skill
{
    /// <summary>
    /// How an effect treats its value: the names match the "operation" words of the skill data.
    /// </summary>
    public enum SkillEffectOperationType
    {
        [ja("設定")]
        set,
        [ja("変化")]
        change,
        [ja("一時変化")]
        duration,
        [ja("実行")]
        execute
    }
}
