// Stand-in for Unity Localization's persistent variables (the Localization package is not rebuilt): named values a localized string fills in.
namespace UnityEngine.Localization.SmartFormat.PersistentVariables
{
    public partial interface IVariable
    {
        object GetSourceValue();
    }

    public partial class IntVariable : IVariable
    {
        public int Value { get; set; }

        public object GetSourceValue() => Value;
    }

    public partial class LongVariable : IVariable
    {
        public long Value { get; set; }

        public object GetSourceValue() => Value;
    }

    public partial class StringVariable : IVariable
    {
        public string Value { get; set; }

        public object GetSourceValue() => Value;
    }
}
