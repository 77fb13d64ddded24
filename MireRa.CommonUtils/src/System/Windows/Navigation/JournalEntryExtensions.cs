/*
 * Writes the non-public _customContentState field of a JournalEntry, which lets callers replace
 * the custom state stored with a navigation history entry. The field is looked up once, in the
 * static constructor.
 */
namespace System.Windows.Navigation
{
    /// <summary>为 <see cref="JournalEntry"/> 实现的扩展方法。</summary>
    public static class JournalEntryExtensions
    {
        private static readonly Reflection.FieldInfo customContentState;

        static JournalEntryExtensions()
        {
            customContentState = typeof(JournalEntry).GetField("_customContentState", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        }

        /// <summary>为 <see cref="JournalEntry"/> 设置 _customContentState 值。</summary>
        /// <param name="journal">当前对象。</param>
        /// <param name="state">所要设置的值对象。</param>
        public static void SetCustomContentState(this JournalEntry journal, CustomContentState state)
        {
            // Passing null clears the stored state.
            customContentState.SetValue(journal, state);
        }
    }
}
