namespace Maiden.Script
{
    /// <summary>
    /// ユーザーの操作の種類
    /// </summary>
    public enum UserScriptAction
    {
        /// <summary>
        /// 選択肢を選んだ
        /// </summary>
        Choice,
        /// <summary>
        /// 選択肢の説明を選んだ
        /// </summary>
        ChoiceDescription,
        /// <summary>
        /// 会話をタップした
        /// </summary>
        TalkTap,
        /// <summary>
        /// スキルの切り替えをタップした
        /// </summary>
        SkillTriggerTap
    }
}
