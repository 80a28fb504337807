using System.CodeDom.Compiler;
using Microsoft.Scripting.Runtime;
using Karta.RenderingRules;
using Brejc.Geometry;

namespace maperipy {
        [GeneratedCodeAttribute("python", "1.0")]
    public struct Color {
        
        private readonly int _argb;
        #region Constructors
        
        public Color(int argb) {
            this._argb = argb;
        }
        
        public Color(int a, int r, int g, int b) {
            this._argb = ((((a << 24) 
                        | (r << 16)) 
                        | (g << 8)) 
                        | b);
        }
        
        public Color(int r, int g, int b)
            : this(255, r, g, b) {
        }
        
        public Color(string color) {
            this._argb = ParsedColor.Parse(color).Argb;
        }
        #endregion
        #region Properties
        
        public int argb {
            get { return this._argb; }
        }
        
        public byte a {
            get {
                return (byte)(this._argb >> 24);
            }
        }
        
        public byte r {
            get {
                return (byte)(_argb >> 16);
            }
        }
        
        public byte g {
            get {
                return (byte)(_argb >> 8);
            }
        }
        
        public byte b {
            get {
                return (byte)(this._argb);
            }
        }
        #endregion
        #region Methods
        
        public Color mix(Color with_color, double ratio) {
            GisColor c = new GisColor(this._argb);
            c = c.Mix(new GisColor(with_color._argb), ratio);
            return new Color(c.Argb);
        }
        
        public Color to_grayscale() {
            GisColor c = new GisColor(this._argb);
            return new Color(c.ToGrayscale().Argb);
        }
        
        public override bool Equals(object obj) {
            return (obj is Color) && _argb == ((Color)obj)._argb;
        }

        public override int GetHashCode() {
            return _argb;
        }

        #endregion
    }
}
