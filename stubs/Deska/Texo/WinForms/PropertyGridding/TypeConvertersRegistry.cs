// Stand-in for the missing Deska framework: tells the property grid which type converter edits a value type.
using System.ComponentModel;

namespace Deska.Texo.WinForms.PropertyGridding
{
    public interface ITypeConvertersRegistry
    {
        void RegisterTypeConverter<TValue, TConverter>() where TConverter : TypeConverter;
    }

    public class TypeConvertersRegistry : ITypeConvertersRegistry
    {
        public void RegisterTypeConverter<TValue, TConverter>() where TConverter : TypeConverter
        {
            TypeDescriptor.AddAttributes(typeof(TValue), new TypeConverterAttribute(typeof(TConverter)));
        }
    }
}
