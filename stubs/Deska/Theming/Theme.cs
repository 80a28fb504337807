// Stand-in for the missing Deska framework: the fonts and spacings the views are built with.
namespace Deska.Theming
{
    public class Theme
    {
        public Theme()
        {
            this.ControlMargins = 8;
            this.ButtonGroupPaddingHorizontal = 6;
            this.ButtonGroupPaddingVertical = 4;
            this.ComboBoxLabelTopPadding = 4;
            this.MainFontFamilyName = "Microsoft Sans Serif";
            this.MainFontSize = 9;
            this.MainFontSizeSmaller = 8;
            this.ButtonFontFamilyName = "Microsoft Sans Serif";
            this.ButtonFontSize = 9;
            this.FixedFontFamilyName = "Courier New";
            this.FixedFontSizeSmall = 9;
            this.FixedFontSizeLarge = 11;
            this.FixedFontBold = false;
            this.TextFontFamilyName = "Courier New";
            this.TextFontSize = 10;
        }

        public int ControlMargins { get; set; }

        public int ButtonGroupPaddingHorizontal { get; set; }

        public int ButtonGroupPaddingVertical { get; set; }

        public int ComboBoxLabelTopPadding { get; set; }

        public string MainFontFamilyName { get; set; }

        public int MainFontSize { get; set; }

        public int MainFontSizeSmaller { get; set; }

        public string ButtonFontFamilyName { get; set; }

        public int ButtonFontSize { get; set; }

        public string FixedFontFamilyName { get; set; }

        public int FixedFontSizeSmall { get; set; }

        public int FixedFontSizeLarge { get; set; }

        public bool FixedFontBold { get; set; }

        public string TextFontFamilyName { get; set; }

        public int TextFontSize { get; set; }
    }

    public interface IThemeProvider
    {
        Theme Theme { get; }
    }

    public class ThemeProvider : IThemeProvider
    {
        private readonly Theme theme = new Theme();

        public Theme Theme
        {
            get { return this.theme; }
        }
    }
}
