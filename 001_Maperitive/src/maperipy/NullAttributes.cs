using System;
using System.Collections;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Linq;

using Microsoft.Scripting;
using Microsoft.Scripting.Runtime;
using Brejc.Geometry;
using Brejc.MapProjections;
using Maperitive;

namespace maperipy
{
[GeneratedCode("python", "1.0")]
public class NullAttributes : Attributes
{
    #region Public properties

    public IEnumerable<string> attr_keys
    {
        get
        {
            return emptyEnum;
        }
    }

    public object this[string attribute_name]
    {
        get
        {
            return null;
        }
        set
        {
            throw new System.NotSupportedException();
        }
    }

    #endregion

    /// <summary>
    ///
    /// </summary> <value>empty as a NullAttributes</value>
    public static NullAttributes Empty
    {
        get
        {
            return empty;
        }
    }

    #region Public methods

    public void copy_from(Attributes attr)
    {
        throw new System.NotSupportedException();
    }

    public bool has(string key)
    {
        return false;
    }

    public bool has(string key, object value)
    {
        return false;
    }
    #endregion

    public NullAttributes()
    {
        emptyEnum = Enumerable.Empty<string>();
    }

    #region Internal members

    #region Type conversions

    #endregion

    // Private fields

    private IEnumerable<string> emptyEnum;
    private static NullAttributes empty = new NullAttributes();

    #endregion
}

}
