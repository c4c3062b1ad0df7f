/*
 * Wraps a uint identifier so symbols compare as integers rather than strings. A string is reduced
 * to the number that CoreCRC.GenerateCRC returns for it, and an enum to its underlying value
 * through Convert.ToUInt32. A raw number can also be given directly. Equality, hashing and the
 * implicit int conversion all rely only on that stored number.
 */
using System;
using System.Collections.Generic;

namespace LansaLix
{
    //use these symbols instead of strings in code.
    //primarily for speed of comparing as ints.
    [Serializable]
    public class CoreSymbol : IEquatable<CoreSymbol>
    {
        [NonSerialized]
        public static Dictionary<uint, CoreSymbol> registeredSymbolTable = new Dictionary<uint, CoreSymbol>();

        /// <summary>
        /// Zero marks an unset symbol; the default constructor uses it.
        /// </summary>
        public const uint InvalidSymbol = 0;

        public uint value;

        //Note: not serialized
        public Enum valueEnum;

        // default - new with null string.
        public CoreSymbol()
        {
            value = InvalidSymbol;
        }

        public CoreSymbol(string name)
        {
            value = CoreCRC.GenerateCRC( name );
        }

        public CoreSymbol(CoreSymbol other)
        {
            value = other.value;
        }

        public CoreSymbol(uint crc)
        {
            value = crc;
        }

        public CoreSymbol(Enum value)
        {
            // Convert.ToUInt32 throws OverflowException for an enum whose underlying value is
            // negative.
            this.value = Convert.ToUInt32(value);
            // Only the enum constructor and Set(Enum) assign valueEnum. Set(string) and Set(uint)
            // leave whatever it held before.
            this.valueEnum = value;
        }

        public virtual void Set(string value)
        {
            this.value = CoreCRC.GenerateCRC(value);
        }
        public virtual void Set(uint crc)
        {
            value = crc;
        }
        public virtual void Set(Enum value)
        {
            this.value = Convert.ToUInt32(value);
            this.valueEnum = value;
        }

        public override int GetHashCode()
        {
            // The uint is cast to int, so in an unchecked context 4294967295 hashes to -1.
            return (int)value;
        }
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (object.ReferenceEquals(obj, this))
            {
                return true;
            }

            // Runtime types must match exactly, so a CoreSymbolName and a plain CoreSymbol holding
            // the same value are unequal here.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            if (obj is String)
            {
                return Equals(obj as String);
            }

            if (obj is Enum)
            {
                return Equals(obj as Enum);
            }

            return Equals(obj as CoreSymbol);
        }
        public virtual bool Equals(String other)
        {
            return value == CoreCRC.GenerateCRC( other.ToString() );
        }

        public bool Equals(Enum other)
        {
            return value == Convert.ToUInt32(other);
        }

        /// <summary>
        /// Only the numeric values are compared; valueEnum and any text are ignored.
        /// </summary>
        public bool Equals(CoreSymbol other)
        {
            if (other == null)
            {
                return false;
            }
            return other.value == this.value;
        }

        public static implicit operator CoreSymbol( string value )
        {
            return new CoreSymbol( value );
        }
        public static implicit operator int( CoreSymbol sym )
        {
            // Yields the same number as GetHashCode.
            return (int)sym.value;
        }
    }
}
