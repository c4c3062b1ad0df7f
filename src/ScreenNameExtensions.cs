/*
 * Converts ScreenName values to and from 32-bit symbol hashes computed from the enum member's
 * name, using a shared static symbol table. ScreenNameAttribute tags a class with the screen it
 * represents.
 */
using System;
using LansaLix.EcsEventSystem;
using UnityCommon;
using UnityEngine;

namespace LansaLix
{
    /// <summary>
    /// One per class and not inherited, so a subclass does not pick up its base class's screen
    /// name.
    /// </summary>
    [AttributeUsage(System.AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ScreenNameAttribute : Attribute
    {
        public ScreenName ScreenName { get; private set; }
        public ScreenNameAttribute(ScreenName screenName)
        {
            ScreenName = screenName;
        }
    }

    // Functionality to convert a symbol name into an enum
    public static class ScreenNameExtensions
    {
        /// <summary>
        /// An unknown hash returns failureValue (the first screen name when not given) instead of
        /// throwing.
        /// </summary>
        public static ScreenName SymbolHashToScreenName(this int screenNameHash, ScreenName failureValue = default)
        {
            // The int-to-uint cast keeps the bit pattern, so a negative value from
            // GetSymbolHashInt maps back to the same entry.
            symbolTable.TryGetValue((uint) screenNameHash, out var result, failureValue);
            return result;
        }

        public static EnumValuesCache<ScreenName> valuesCache = new();
        public static CoreSymbolTable<ScreenName> symbolTable = new();
    
        /// <summary>
        /// One symbol instance is reused for every call instead of allocating a new one each time.
        /// </summary>
        private static readonly CoreSymbol _symbolTemp = new();
        public static uint GetSymbolHash(this ScreenName screenName)
        {
            // The hash is computed from the member's ToString name, so renaming an enum member
            // changes its hash.
            _symbolTemp.Set(screenName.ToString());
            return _symbolTemp.value;
        }

        public static int GetSymbolHashInt(this ScreenName screenName)
        {
            // A hash above int.MaxValue becomes a negative int. SymbolHashToScreenName casts it
            // back.
            return (int)screenName.GetSymbolHash();
        }
        
        public static uint[] GetSymbolHashCodes(this ScreenName a)
        {
            // The receiver value is ignored; every ScreenName returns the hash codes of the whole
            // table.
            return symbolTable.GetSymbolHashCodes();
        }
    }
}
