namespace Converters
{
    /// <summary>
    /// Maps values of one type to another and back.
    /// </summary>
    public abstract class Converter<TA, TB>
    {
        public abstract TB Convert(TA value);

        public abstract TA Convert(TB value);
    }
}
