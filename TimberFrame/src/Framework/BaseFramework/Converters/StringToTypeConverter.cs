using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace TimberFrame.Framework.BaseFramework.Converters
{
    //------------------------------------------------------------------------------
    //
    // Description: Currently, System.Type is not supported by WinFX.  Hence, 
    //              we need to add a TypeConverter (which has one way 
    //              data-flow: "from string") so the consumers of XAML can
    //              assign Type objects in the markup
    //
    //---------------------------------------------------------------------------

    public class StringToTypeConverter : TypeConverter
    {
        //---------------------------------------------------------------------------
        //
        // Constructors
        //
        //---------------------------------------------------------------------------

        #region Constructors

        /// <summary>
        /// Constructor. 
        /// </summary>
        /// <returns> returns an instance of StringToTypeConverter</returns>
        public StringToTypeConverter() : base() {}
  
        #endregion

        //---------------------------------------------------------------------------
        //
        // Public Methods
        //
        //---------------------------------------------------------------------------

        #region Public Members

        /// <summary>
        /// This is method that is being called when source type is being converted to the Type type
        /// </summary>
        /// <param name="context">Provides context information for converter.</param>
        /// <param name="sourceType">Type of source object.</param>
        /// <returns>Returns true if conversion is possible.</returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {

            // Any source type that a string can be assigned to, including object, is reported as
            // convertible.
            return (sourceType.IsAssignableFrom(typeof(string)));
        }

        /// <summary>
        /// This is where a type name is being converted to the Type it names.
        /// </summary>
        /// <param name="context">Provides context information for converter.</param>
        /// <param name="culture">Culture information</param>
        /// <param name="value">The type name.</param>
        /// <returns>The resolved Type, or null if the value is not a string.</returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // A name that Type.GetType cannot resolve gives null rather than an exception, so a
            // misspelled name in markup silently becomes a null type.
            string typeName = value as string;
            return typeName != null ? Type.GetType(typeName) : null;
        }

        #endregion
    }
}
