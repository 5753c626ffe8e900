/*
 * Pairs a value with display text for pickers; the parameterless constructor chains to the
 * two-argument one with default(TValue) and null text, and both properties stay settable
 * afterwards.
 */
namespace Selvenor.Smartscan
{
    public class SelectOption<TValue>
    {
        #region Constructors

        public SelectOption()
            : this(default(TValue), null)
        {
        }

        public SelectOption(TValue value, string name)
        {
            Value = value;
            Text = name;
        }

        #endregion

        #region Properties

        public TValue Value { get; set; }

        public string Text { get; set; }

        #endregion
    }
}
