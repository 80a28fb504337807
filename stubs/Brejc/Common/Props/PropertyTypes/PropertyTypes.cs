// Stand-in for the missing Brejc.Common library: the type handlers of booleans and of string lists.
using System;
using System.Collections.Generic;
using Brejc.Common.Parsing;

namespace Brejc.Common.Props.PropertyTypes
{
    public class BoolTypeHandler : ITypeHandler
    {
        public Type NativeType
        {
            get { return typeof(bool); }
        }

        public string TypeHumanName
        {
            get { return "boolean"; }
        }

        public string ValueToString(object value)
        {
            return (bool)value ? "true" : "false";
        }

        public object ParseValue(string propertyId, string text, ParsingContext context)
        {
            switch (text.Trim().ToLowerInvariant())
            {
                case "true":
                case "yes":
                case "1":
                    return true;
                case "false":
                case "no":
                case "0":
                    return false;
            }

            context.AddError(null, string.Format("'{0}' is not a boolean value (property '{1}')", text, propertyId));
            return null;
        }
    }

    /// <summary>A list of strings, written with <see cref="BinaryStringEncoding"/>.</summary>
    public class StringListTypeHandler : ITypeHandler
    {
        public Type NativeType
        {
            get { return typeof(IEnumerable<string>); }
        }

        public string TypeHumanName
        {
            get { return "list of strings"; }
        }

        public string ValueToString(object value)
        {
            var encoding = new BinaryStringEncoding();
            foreach (string item in (IEnumerable<string>)value)
            {
                encoding.Write(item);
            }

            return encoding.ToString();
        }

        public object ParseValue(string propertyId, string text, ParsingContext context)
        {
            var encoding = new BinaryStringEncoding(text);
            var list = new List<string>();
            while (!encoding.IsAtEnd)
            {
                list.Add(encoding.ReadString());
            }

            return list.ToArray();
        }
    }
}
