/*
 * Wraps one bool value; the parameterless constructor leaves Value at its default, false.
 */
namespace Velbezo.Core
{
    public class BoolParameter
    {
        public bool Value { get; set; }

        public BoolParameter(bool value)
        {
            Value = value;
        }

        public BoolParameter()
        {

        }
    }
}
