/*
 * A serializable tagged value for player record variables. dataType says which of four backing
 * fields is meaningful: int, bool, byte or the DateTime wrapper. Each Set overload writes one
 * field and switches the tag to match, but the getters return their field whatever the tag is, so
 * reading a field the tag does not select gives whatever that field last held. Equality and
 * ordering compare only values with the same tag; values with mismatched tags are never equal and
 * never ordered. As a struct, Set calls change only the copy they are made on.
 */
using System;
using UnityEngine;

namespace LansaLix.Ares
{
    [System.Serializable]
    public struct PlayerRecordFlexVariable {
        [SerializeField]
        private PlayerRecordVariableDataType dataType;
        
        public PlayerRecordVariableDataType ActualDataType
        {
            get { return dataType; }
        }
        
        [SerializeField]
        private int intValue;
        
        [SerializeField]
        private bool boolValue;
        
        [SerializeField]
        private byte byteValue;
        
        [SerializeField]
        private DateTimeUtcWrapper dateTimeValue;
        
        /// <summary>
        /// Changes only the tag and leaves every value field as it was, so later getters and
        /// comparisons use whatever the newly selected field already held.
        /// </summary>
        public void SpecifyDataType(PlayerRecordVariableDataType setDataType)
        {
            this.dataType = setDataType;
        }
        
        public void Set(int setIntValue)
        {
            this.dataType = PlayerRecordVariableDataType.Integer;
            this.intValue = setIntValue;
        }
        
        public void Set(bool setBoolValue)
        {
            this.dataType = PlayerRecordVariableDataType.Bool;
            this.boolValue = setBoolValue;
        }
        
        public void Set(byte setByteValue)
        {
            this.dataType = PlayerRecordVariableDataType.Byte;
            this.byteValue = setByteValue;
        }
        
        /// <summary>
        /// Stores the time inside a new DateTimeUtcWrapper. GetDateTime turns it back into a
        /// DateTime through ToDateTime.
        /// </summary>
        public void Set(DateTime setDateTimeValue)
        {
            this.dataType = PlayerRecordVariableDataType.DateTime;
            this.dateTimeValue = new DateTimeUtcWrapper(setDateTimeValue);
        }

        public int GetInt()
        {
            return intValue;
        }
        
        public bool GetBool()
        {
            return boolValue;
        }
        
        public byte GetByte()
        {
            return byteValue;
        }
        
        /// <summary>
        /// A null wrapper, as on a value whose DateTime was never set, reads as default(DateTime).
        /// </summary>
        public DateTime GetDateTime()
        {
            return dateTimeValue == null ? default : dateTimeValue.ToDateTime();
        }
        
        /// <summary>
        /// True when the field selected by the tag holds its zero value. For DateTime only a null
        /// wrapper counts, so any non-null wrapper is non-default whatever time it holds.
        /// </summary>
        public bool IsDefaultValue()
        {
            switch (dataType)
            {
                case PlayerRecordVariableDataType.Bool:
                    return boolValue == false;
                case PlayerRecordVariableDataType.Integer:
                    return intValue == 0;
                case PlayerRecordVariableDataType.Byte:
                    return byteValue == 0;
                case PlayerRecordVariableDataType.DateTime:
                    return this.dateTimeValue == null;
            }
            
            // Reached for any tag outside the four handled, so a value with such a tag never
            // counts as default.
            return false; // Edge case
        }

        #region Generated Code
        
        /// <summary>
        /// Tags must match first, so Integer 0 and Byte 0 are unequal. DateTime values are compared
        /// after unwrapping, so a null wrapper compares as default(DateTime). An unknown tag makes
        /// a value unequal even to itself.
        /// </summary>
        public static bool operator== (PlayerRecordFlexVariable var1, PlayerRecordFlexVariable var2)
        {
            if (var1.ActualDataType != var2.ActualDataType)
            {
                return false;
            }
            switch (var1.ActualDataType)
            {
                case PlayerRecordVariableDataType.Bool:
                    return var1.boolValue == var2.boolValue;
				case PlayerRecordVariableDataType.Byte:
					return var1.byteValue == var2.byteValue;
				case PlayerRecordVariableDataType.Integer:
					return var1.intValue == var2.intValue;
				case PlayerRecordVariableDataType.DateTime:
                    return var1.GetDateTime() == var2.GetDateTime();
				default:
					return false;
			}
        }

        /// <summary>
        /// The exact negation of ==. It returns true for mismatched tags and for unknown tags.
        /// </summary>
        public static bool operator!= (PlayerRecordFlexVariable var1, PlayerRecordFlexVariable var2)
        {
            if (var1.ActualDataType != var2.ActualDataType)
            {
                return true;
            }
            switch (var1.ActualDataType)
            {
                case PlayerRecordVariableDataType.Bool:
                    return var1.boolValue != var2.boolValue;
				case PlayerRecordVariableDataType.Byte:
					return var1.byteValue != var2.byteValue;
				case PlayerRecordVariableDataType.Integer:
					return var1.intValue != var2.intValue;
				case PlayerRecordVariableDataType.DateTime:
                    return var1.GetDateTime() != var2.GetDateTime();
				default:
					return true;
			}
        }
        
        /// <summary>
        /// Bool values have no order, so both &gt; and &lt; return false for them. With mismatched
        /// tags, a &gt; b, a &lt; b and a == b are all false.
        /// </summary>
        public static bool operator>(PlayerRecordFlexVariable var1, PlayerRecordFlexVariable var2)
        {
            if (var1.ActualDataType != var2.ActualDataType)
            {
                return false;
            }
            switch (var1.ActualDataType)
            {
                case PlayerRecordVariableDataType.Bool:
                    return false;
				case PlayerRecordVariableDataType.Integer:
					return var1.intValue > var2.intValue;
				case PlayerRecordVariableDataType.Byte:
					return var1.byteValue > var2.byteValue;
                case PlayerRecordVariableDataType.DateTime:
                    return var1.GetDateTime() > var2.GetDateTime();
				default:
					return false;
			}
        }
        
        /// <summary>
        /// Mirrors &gt; with the comparison reversed. There are no &lt;= or &gt;= operators, so
        /// those checks have to combine &lt; or &gt; with ==.
        /// </summary>
        public static bool operator<(PlayerRecordFlexVariable var1, PlayerRecordFlexVariable var2)
        {
            if (var1.ActualDataType != var2.ActualDataType)
            {
                return false;
            }
            switch (var1.ActualDataType)
            {
                case PlayerRecordVariableDataType.Bool:
                    return false;
				case PlayerRecordVariableDataType.Integer:
					return var1.intValue < var2.intValue;
				case PlayerRecordVariableDataType.Byte:
					return var1.byteValue < var2.byteValue;
                case PlayerRecordVariableDataType.DateTime:
                    return var1.GetDateTime() < var2.GetDateTime();
				default:
					return false;
			}
        }
        
        /// <summary>
        /// Follows the same tag-then-value rules as ==. Null, or a boxed object of any other type,
        /// is unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            PlayerRecordFlexVariable var2;
            if (obj != null && obj is PlayerRecordFlexVariable)
            {
                var2 = (PlayerRecordFlexVariable)obj;
            }
            else
            {
                return false;
            }
            if (this.ActualDataType != var2.ActualDataType)
            {
                return false;
            }
            switch (this.ActualDataType)
            {
                case PlayerRecordVariableDataType.Bool:
                    return this.boolValue == var2.boolValue;
				case PlayerRecordVariableDataType.Byte:
					return this.byteValue == var2.byteValue;
				case PlayerRecordVariableDataType.Integer:
					return this.intValue == var2.intValue;
				case PlayerRecordVariableDataType.DateTime:
                    return this.GetDateTime() == var2.GetDateTime();
				default:
					return false;
			}
        }
        
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        
        #endregion
    }
}
