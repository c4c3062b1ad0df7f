using System.Collections.Generic;

namespace LansaLix
{
    // From symbols to an T
    public class CoreSymbolTable<T>
    {
        // MAP = TABLE
        protected Dictionary<uint, T>    mTable = new Dictionary<uint, T>();
        /// <summary>
        /// Filled lazily from the keys on an index query, and again once Add has changed the count;
        /// positions follow dictionary enumeration order.
        /// </summary>
        protected uint[]                 _keyArray;

        /// <summary>
        /// Reused between calls to GetTableDisplayList while the table's count stays the same.
        /// </summary>
        protected string[]                _valueDisplayArray;

        public int Count
        {
            get { return mTable.Count; }
        }

        /// <summary>
        /// Populates from the enum names of T when T is an enum; for any other T the table starts
        /// empty.
        /// </summary>
        public CoreSymbolTable()
        {
            AutoPopulateDictionary();
        }

        public CoreSymbolTable(bool autoPopulate)
        {
            if (autoPopulate)
                AutoPopulateDictionary();
        }
        #region Add remove find

        // ADD ---------------------------------------
        public void Add(CoreSymbol symbolKey, T value)
        {
            // Dictionary.Add throws ArgumentException when the hash is already present, so two
            // names that hash alike cannot both be added.
            mTable?.Add(symbolKey.value, value);
        }

        public void AddName(string keyName, T value)
        {
            if (mTable != null)
            {
                // The name is hashed through CoreSymbol, so lookups must use the same symbol hash
                // and not the string.
                CoreSymbol symbolKey = new CoreSymbol(keyName);
                mTable.Add(symbolKey.value, value);
            }
        }
        // ACCESS  --------------------------------
        public bool TryGetValue(CoreSymbol symbolKey, out T value, T valueDefault)
        { 
            return TryGetValue(symbolKey.value, out value, valueDefault);
        }
        // ACCESS  --------------------------------
        public bool TryGetValue(uint hashCode, out T value, T valueDefault)
        { 
            if (mTable != null && mTable.TryGetValue(hashCode, out value))
                return true;
            value = valueDefault;
            return false;
        }

        #endregion // end Add remove find

        #region Board asset symbol index and display ------------------------
        // BOARD ASSET SYMBOL INDEX AND DISPLAY ---------------------------
        /// <summary>
        /// Returns index of BoardAssetKeys of hashcode, else failure
        /// </summary>
        /// <param name="hashCode"></param>
        /// <param name="failureIndex"></param>
        /// <returns></returns>
        public int IndexOfSymbolHashCode(uint hashCode, int failureIndex = 0)
        {
            // lazy create the filter array, Bit of a hot path?
            if (_keyArray == null || _keyArray.Length != mTable.Count)
            {
                // A snapshot of the keys, taken again after adds.
                _keyArray = new uint[mTable.Keys.Count];
                mTable.Keys.CopyTo(_keyArray, 0);
            }
            // search
            for (int i = 0; i < _keyArray.Length; i++)
            {
                if (_keyArray[i] == hashCode)
                    return i;
            }
            // A miss returns failureIndex, which defaults to 0, so "not found" looks the same as
            // the first entry unless the caller passes something else.
            return failureIndex;
        }

        public string[] GetTableDisplayList()
        {
            if (_valueDisplayArray == null || _valueDisplayArray.Length != mTable.Count)
            {
                _valueDisplayArray = new string[mTable.Values.Count];
            }
            int index = 0;
            foreach (T value in mTable.Values)
            {
                // Display order matches Values enumeration, which is the same order used for the
                // key snapshot, so display index i pairs with hash index i.
                _valueDisplayArray[index++] = value.ToString();
            }
            return _valueDisplayArray;
        }

        /// <summary>
        /// Reverse lookup from position to hash; a negative index throws, and an index past the end
        /// returns 0.
        /// </summary>
        public uint IndexOfSymbolHashCode(int index)
        {
            if (_keyArray == null || _keyArray.Length != mTable.Count)
            {
                _keyArray = new uint[mTable.Keys.Count];
                mTable.Keys.CopyTo(_keyArray, 0);
            }
            if (index < _keyArray.Length)
                return _keyArray[index];
            return 0;
        }

        /// <summary>
        /// Returns symbols array
        /// </summary>
        /// <returns></returns>
        public uint[] GetSymbolHashCodes()
        {
            // lazy create the filter array, Bit of a hot path?
            if (_keyArray == null || _keyArray.Length != mTable.Count)
            {
                _keyArray = new uint[mTable.Keys.Count];
                mTable.Keys.CopyTo(_keyArray, 0);
            }
            // The cached array itself is returned, so a caller writing into it changes later index
            // lookups.
            return _keyArray;
        }

        #endregion // end Board asset symbol index and display

        #region PopulateDictionaryAuto
        // PopulateDictionaryAuto ---------------------------
        protected void AutoPopulateDictionary()
        {
            System.Type t = typeof(T);

            // Note if you get a crash back at the dictionary Add with an argument exception, make sure all
            // the entries in the Enum list are different
            if (t.IsEnum)
            {
                // GetValues and GetNames follow the same order, so element i of one pairs with
                // element i of the other.
                var enumValuesList = System.Enum.GetValues(t);
                var enumNamesList = System.Enum.GetNames(t);
                if (enumValuesList != null && enumNamesList != null && enumNamesList.Length > 0)
                {
                    // Add as enums
                    for (int i = 0; i < enumNamesList.Length; i++)
                    {
                        CoreSymbol symbol = new CoreSymbol(enumNamesList[i]);
                        if (symbol != null)
                        {
                            // Note: would have used Tryadd here natch
                            mTable.Add(symbol.value, (T)enumValuesList.GetValue(i));
                        }
                    }
                }
            }
        }
        #endregion // end PopulateDictionaryAuto
    }
}
