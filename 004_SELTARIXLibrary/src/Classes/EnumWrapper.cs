/*
 * Pairs a struct value with display text that Enums.Description produces anew on each Text read.
 */
namespace SELTARIX.Library.Classes
{
    public class EnumWrapper<T> where T : struct
    {
        public T Value { get; set; }

        public string Text { get { return Enums.Description(Value); } }

        public EnumWrapper(T value)
        {
            this.Value = value;
        }
    }
}
