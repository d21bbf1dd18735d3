namespace Maiden.Skill
{
    /// <summary>
    /// What an effect's value is multiplied by: the names match the "reference" words of the skill
    /// data. none is for effects that run an action.
    /// </summary>
    public enum SkillEffectOperationReferenceType
    {
        [ja("なし")]
        none,
        [ja("定数")]
        constant,
        [ja("最大値")]
        max,
        [ja("現在値")]
        current,
        [ja("直前のダメージ")]
        last_damage
    }
}
