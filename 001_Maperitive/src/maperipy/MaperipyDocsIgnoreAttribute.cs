using System;

namespace maperipy {
  /*
   * Use like this:
   * 
   * [MaperipyDocsIgnore]
   * public int someMember {
   *  get { Do not include }
   *  set { Do not include }
   * }
   * 
   */
  [System.CodeDom.Compiler.GeneratedCodeAttribute("python", "1.0")]
  [System.AttributeUsage(System.AttributeTargets.All,
    Inherited = true,
    AllowMultiple = false)]
  sealed class MaperipyDocsIgnoreAttribute : System.Attribute {
    public MaperipyDocsIgnoreAttribute(){}
  }
}
