/*
 * Extends the numeric symbol with a readable copy of its source text, kept in a StringBuilder for
 * debugging. Every string or enum path goes through the Set overrides, which update the inherited
 * number and rewrite the text together. ToString and the implicit string conversion return that
 * text.
 */
using System;
using System.Text;

namespace LansaLix
{
    //stores crc and a string for debugging. more memory than symbol
    [Serializable]
    public class CoreSymbolName : CoreSymbol
    {
        /// <summary>
        /// Only the starting capacity; the builder grows for longer names.
        /// </summary>
        public const int capacityDefault = 32;
        public StringBuilder name = new StringBuilder( capacityDefault );

        //default - new/destroyed with null string.
        public CoreSymbolName() { value = CoreSymbol.InvalidSymbol; name.Length = 0; }

        /// <summary>
        /// Set is virtual, so this runs the override below and fills both number and text.
        /// </summary>
        public CoreSymbolName(string value) { Set(value); }

        public CoreSymbolName(CoreSymbol other)
        {
            this.value = other.value;
            this.name.Length = 0;
            // A plain CoreSymbol has no ToString override, so from one this stores its type name
            // rather than symbol text.
            this.name.Append(other.ToString());
        }

        //direct init no string.
        public CoreSymbolName(uint crc) { value = crc; }

        public CoreSymbolName(Enum value)
        {
            Set(value);
        }

        public override void Set(string value)
        {
            base.Set(value);
            name.Length = 0;
            name.Append(value);
        }

        public override void Set(Enum value)
        {
            base.Set(value);
            name.Length = 0;
            // Stores the enum member's name, such as its identifier, not its number.
            name.Append(value.ToString());
        }

        public override string ToString()
        {
            return name.ToString();
        }

        public override bool Equals(string other)
        {
            // Hashes the argument and compares numbers; the stored text plays no part.
            return value == CoreCRC.GenerateCRC( other );
        }

        public static implicit operator CoreSymbolName( string value )
        {
            return new CoreSymbolName( value );
        }

        public static implicit operator string( CoreSymbolName symbol )
        {
            return symbol.ToString();
        }

        public static implicit operator CoreSymbolName( Enum value )
        {
            return new CoreSymbolName( value );
        }
    }
}
