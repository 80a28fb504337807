using System;
using System.Collections.Generic;

using System.Collections;

using System.CodeDom.Compiler;
using Microsoft.Scripting.Runtime;

namespace maperipy {
        [GeneratedCodeAttribute("python", "1.0")]
    public class AttributesDictionary: Attributes {
        
        private Dictionary<string, object> dict = new Dictionary<string, object>();
        
        #region Properties
        
        public IEnumerable<string> attr_keys {
            get { return dict.Keys; }
        }
        #endregion
        #region Methods
        
        public void copy_from(Attributes attr) {
            this.dict.Clear();
            foreach (string key in attr.attr_keys) {
                this.dict[key] = attr[key];
            }
        }
        public bool has(string key) {
            return this.dict.ContainsKey(key);
        }
        public bool has(string key, object value) {
            return (this.dict.ContainsKey(key) && object.Equals(this.dict[key], value));
        }
        public void @add(string name, object value) {
            this.dict[name] = value;
        }
        public object this[string attribute_name] {
            get {
                if (dict.ContainsKey(attribute_name)) {
                    return dict[attribute_name];
                }
                return null;
            }
            set {
                dict[attribute_name] = value;
            }
        }
        #endregion
    }
}
