/*
 * Builds parallel arrays of symbols, names and optional display names from a string list, then
 * maps between list positions and symbol hash codes for inspector popups. Init must run before
 * lookups. Until it has run with a non-empty array, Length is 0, hash lookups return 0 and
 * searches return invalidIndex. Hash codes are returned as int and compared back as uint, so a
 * value from GetSymbolHashCode matches again in FindSymbolHashCodeListIndex.
 */
namespace LansaLix
{
    // Holds enum name list of ShinyWords to display in inspector only
    public class CoreSymbolNameList
    {
        // length so empty ok
        public int Length
        {
            get
            {
                if (mSymbolList == null)
                    return 0;
                return mSymbolList.Length;
            }
            set { }
        }
        public bool IsEmpty
        {
            get
            {
                return Length == 0;
            }
            set { }

        }
        protected CoreSymbol[] mSymbolList;
        protected string[] mSymbolNameList;
        protected string[] mDisplayNameList;

        public const int invalidIndex = -1;

        public CoreSymbolNameList()
        {
        }
        // InitDisplayNameList
        // names are enums, but display can be localized strings
        public void Init(string[] symbolNames, string[] displayNames = null)
        {
            // A null or empty input leaves every array from an earlier Init in place.
            if (symbolNames != null && symbolNames.Length > 0)
            {
                // shouldcount match
                mSymbolList = new CoreSymbol[symbolNames.Length];
                mSymbolNameList = new string[symbolNames.Length];

                for (int i = 0; i < symbolNames.Length; i++)
                {
                    mSymbolList[i] = new CoreSymbol(symbolNames[i]);
                    mSymbolNameList[i] = symbolNames[i];

                }
                mDisplayNameList = null;
                if (displayNames != null)
                {
                    // Display names are copied with their own length, which can differ from the
                    // symbol count, and GetSymbolDisplayList then returns them in place of the
                    // symbol names.
                    mDisplayNameList = new string[displayNames.Length];
                    for (int i = 0; i < displayNames.Length; i++)
                        mDisplayNameList[i] = displayNames[i];
                }
            }
        }
        // GetSymbolHashCode
        // Magic value for currency type
        public int GetSymbolHashCode(int index)
        {
            // When the list is unset or CoreUtilShared.INRANGE rejects the index, 0 is returned.
            if (mSymbolList != null && CoreUtilShared.INRANGE(index, 0, mSymbolList.Length))
                return (int)mSymbolList[index].value;
            return 0;
        }
        // GetSymbolDisplayList
        //    unity inspector friend
        public string[] GetSymbolDisplayList()
        {
            if (mDisplayNameList != null)
                return mDisplayNameList;
            return mSymbolNameList;
        }
        // FindDisplayIndex
        //    unity inspector friend index for array popup
        public int FindSymbolHashCodeListIndex(int querySymbolHashCode)
        {

            if (mSymbolList != null)
            {
                for (int i = 0; i < mSymbolList.Length; i++)
                {
                    // Linear scan, so if two names share a hash value the first position wins.
                    if (mSymbolList[i].value == (uint)querySymbolHashCode)
                        return i;
                }
            }
            return invalidIndex;
        }

        public string FindSymbolHashCodeName(int querySymbolHashCode)
        {
            int symHashIndex = FindSymbolHashCodeListIndex(querySymbolHashCode);
            if (symHashIndex != invalidIndex)
                return mSymbolNameList[symHashIndex];
            return string.Empty;
        }

    }
}
