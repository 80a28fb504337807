using System.Drawing;
using System.CodeDom.Compiler;

namespace maperipy
{
    [GeneratedCode("python", @"1.0")]
    public class PaintStyle
    {
        private Brejc.Cartography.PaintStyling inner = new Brejc.Cartography.PaintStyling();

        public PaintStyle()
        {
        }

        internal PaintStyle(Brejc.Cartography.PaintStyling inner)
        {
            this.inner = inner;
        }


        public bool antialias
        {
            get
            {
                return this.inner.Get<bool>("painting-smoothing-antialiased", true);
            }
            set
            {
                this.inner.Set<bool>("painting-smoothing-antialiased", value);
            }
        }


        public Color fill_color
        {
            get
            {
                int val = this.inner.Get<int>("fill-color", 0);
                return new Color(val);
            }
            set
            {
                this.inner.Set<int>("fill-color", value.argb);
            }
        }


        public float fill_opacity
        {
            get
            {
                return this.inner.Get<float>("fill-opacity", 1);
            }
            set
            {
                this.inner.Set<float>("fill-opacity", value);
            }
        }


        public bool font_bold
        {
            get
            {
                return this.inner.Get<bool>("font-bold", false);
            }
            set
            {
                this.inner.Set<bool>("font-bold", value);
            }
        }


        public Color font_color
        {
            get
            {
                int val = this.inner.Get<int>("font-color", 0);
                return new Color(val);
            }
            set
            {
                this.inner.Set<int>("font-color", value.argb);
            }
        }


        public string font_family
        {
            get
            {
                return this.inner.Get<string>("font-family", "Arial");
            }
            set
            {
                this.inner.Set<string>("font-family", value);
            }
        }


        public bool font_italic
        {
            get
            {
                return this.inner.Get<bool>("font-italic", false);
            }
            set
            {
                this.inner.Set<bool>("font-italic", value);
            }
        }


        public float font_opacity
        {
            get
            {
                return this.inner.Get<float>("font-opacity", 1);
            }
            set
            {
                this.inner.Set<float>("font-opacity", value);
            }
        }


        public float font_size
        {
            get
            {
                return this.inner.Get<float>("font-size", 8);
            }
            set
            {
                this.inner.Set<float>("font-size", value);
            }
        }


        public LineCap line_end_cap
        {
            get
            {
                return (LineCap)this.inner.Get<Karta.Painting.LineCap>(
                    "line-end-cap", Karta.Painting.LineCap.Flat);
            }
            set
            {
                this.inner.Set<Karta.Painting.LineCap>("line-end-cap", (Karta.Painting.LineCap)value);
            }
        }


        public LineJoin line_join
        {
            get
            {
                return (LineJoin)this.inner.Get<Karta.Painting.LineJoin>(
                    "line-join", Karta.Painting.LineJoin.Round);
            }
            set
            {
                this.inner.Set<Karta.Painting.LineJoin>("line-join", (Karta.Painting.LineJoin)value);
            }
        }


        public LineCap line_start_cap
        {
            get
            {
                return (LineCap)this.inner.Get<Karta.Painting.LineCap>(
                    "line-start-cap", Karta.Painting.LineCap.Flat);
            }
            set
            {
                this.inner.Set<Karta.Painting.LineCap>("line-start-cap", (Karta.Painting.LineCap)value);
            }
        }


        public LineStyle line_style
        {
            get
            {
                return (LineStyle)this.inner.Get<Karta.Painting.DashStyle>(
                    "line-style", Karta.Painting.DashStyle.Solid);
            }
            set
            {
                this.inner.Set<Karta.Painting.DashStyle>("line-style", (Karta.Painting.DashStyle)value);
            }
        }


        public Color pen_color
        {
            get
            {
                int val = this.inner.Get<int>("pen-color", 0);
                return new Color(val);
            }
            set
            {
                this.inner.Set<int>("pen-color", value.argb);
            }
        }


        public float pen_opacity
        {
            get
            {
                return this.inner.Get<float>("pen-opacity", 1);
            }
            set
            {
                this.inner.Set<float>("pen-opacity", value);
            }
        }


        public float pen_width
        {
            get
            {
                return this.inner.Get<float>("pen-width", 1);
            }
            set
            {
                this.inner.Set<float>("pen-width", value);
            }
        }


        public float text_letter_spacing
        {
            get
            {
                return this.inner.Get<float>("text-letter-spacing", 0f);
            }
            set
            {
                this.inner.Set<float>("text-letter-spacing", value);
            }
        }


        public float text_line_spacing
        {
            get
            {
                return this.inner.Get<float>("text-line-spacing", 1f);
            }
            set
            {
                this.inner.Set<float>("text-line-spacing", value);
            }
        }


        public Color text_outline_color
        {
            get
            {
                int val = this.inner.Get<int>("text-outline-color", -1);
                return new Color(val);
            }
            set
            {
                this.inner.Set<int>("text-outline-color", value.argb);
            }
        }


        public float text_outline_opacity
        {
            get
            {
                return this.inner.Get<float>("text-outline-opacity", 1);
            }
            set
            {
                this.inner.Set<float>("text-outline-opacity", value);
            }
        }


        public float text_outline_width
        {
            get
            {
                return this.inner.Get<float>("text-outline-width", 0);
            }
            set
            {
                this.inner.Set<float>("text-outline-width", value);
            }
        }



        public bool is_dirty
        {
            get
            {
                return this.inner.HasDirtyProperties;
            }
        }

        public Brejc.Cartography.PaintStyling Inner
        {
            get
            {
                return this.inner;
            }
        }

        public PaintStyle clone()
        {

            return new PaintStyle(this.inner.CloneStyle());

        }

    }
}
