namespace MireRa
{
    /// <summary>
    /// Boxed true and false, made once, for dependency property defaults and converters.
    /// </summary>
    public static class BooleanBoxes
    {
        public static readonly object TrueBox = true;

        public static readonly object FalseBox = false;

        public static object Box(bool value)
        {
            return value ? TrueBox : FalseBox;
        }
    }
}
