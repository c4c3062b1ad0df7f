using UnityEngine;
using System.Reflection;
using System;
using System.Runtime.CompilerServices;

namespace LansaLix
{
    // Use this attribute on a property with LansaLix.CoreSymbolEnum type to hash string provided in the desired enumerated type.
    // When CoreSymbolEnum:Set(supports construction too) is passed in a string, the string will be hashed
    // then any that match in the enumerated type's table of hashes will also point to the enum value.
    // The enumerated type must have an extension method to get its hashcodes.
    // second parameter enumExtensionClass is the class to search for a static extension method on the enum.
    // See GameActionType.cs( as an example
    // Example 1: public CoreSymbolEnum actionType;
    // will populate improperly in inspector.
    // Example 2: [CoreSymbolEnum(typeof(GameActionType), typeof(GameActionTypeExtensions))]
    // public CoreSymbolEnum actionType;
    // will populate properly
    public sealed class CoreSymbolEnumAttribute : PropertyAttribute
    {
        public Type EnumType
        {
            get { return _enumType; }
        }
        public MethodInfo MethodToGetSymbolHashCodes
        {
            get { return _symbolHashCodesMethod; }
        }

        private const string SymbolHashCodesMethodName = "GetSymbolHashCodes";

        private System.Type _enumType;
        private System.Reflection.MethodInfo _symbolHashCodesMethod;

        /// <summary>
        /// The compiler fills sourceFile and lineNumber at the place the attribute is applied, so
        /// error messages name that usage. Attribute constructors run only when the attribute is
        /// read through reflection, such as by the inspector, so bad arguments surface then and not
        /// at compile time.
        /// </summary>
        public CoreSymbolEnumAttribute( Type enumType, Type enumExtensionClass, [CallerFilePath] string sourceFile = "???", [CallerLineNumber] int lineNumber = 0 )
        {
            if ( !enumType.IsEnum )
            {
                throw new System.ArgumentException( String.Format( "CoreSymbolEnum attribute first arg {0} is not an enumerated type. {1} line {2}", enumType.Name, sourceFile, lineNumber ) );
            }

            var method = FindMethod( enumType, enumExtensionClass );
            if ( method == null )
            {
                throw new System.ArgumentException( String.Format( "CoreSymbolEnum attribute second arg {0} isn\'t an extension function for {1} with the signature: uint[] GetSymbolHashCodes(this {2}). {3} line {4}", enumExtensionClass.Name, enumType.Name, enumType.Name, sourceFile, lineNumber ) );
            }

            _enumType = enumType;
            _symbolHashCodesMethod = method;
        }

        /// <summary>
        /// Accepts any public static method named GetSymbolHashCodes with exactly one parameter of
        /// exactly enumType that returns uint[]; the this modifier is not checked. The first match
        /// wins, and null means none was found.
        /// </summary>
        private MethodInfo FindMethod( System.Type enumType, System.Type enumExtensionClass )
        {
            var methods = enumExtensionClass.GetMethods( BindingFlags.Static | BindingFlags.Public );
            foreach ( var method in methods )
            {
                if ( method.Name == SymbolHashCodesMethodName )
                {
                    var parameters = method.GetParameters();
                    if ( ( parameters.Length == 1 ) && ( parameters[0].ParameterType == enumType ) && ( method.ReturnType == typeof( uint[] ) ) )
                    {
                        return method;
                    }
                }
            }

            return null;
        }
    }

}
