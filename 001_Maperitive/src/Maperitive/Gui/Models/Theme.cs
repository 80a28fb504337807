/*
 * Holds GUI layout and font settings as plain mutable properties. The defaults are a control
 * margin of 8, a 9-point main font and an 8-point fixed-width font. Nothing here applies these
 * values; readers take them through the getters.
 */
using Brejc.Common.Misc;

namespace Maperitive.Gui.Models
{
	public class Theme
	{
		private int controlMargins = 8;
		private string fixedFontFamilyName = "Courier New";
		private float fixedFontSize = 8f;
		private string mainFontFamilyName = "Segoe UI";
		private float mainFontSize = 9f;

		#region Properties

		public int ControlMargins
		{
			get
			{
				return this.controlMargins;
			}
			set
			{
				this.controlMargins = value;
			}
		}

		public string FixedFontFamilyName
		{
			get
			{
				return this.fixedFontFamilyName;
			}
			set
			{
				this.fixedFontFamilyName = value;
			}
		}

		public float FixedFontSize
		{
			get
			{
				return this.fixedFontSize;
			}
			set
			{
				this.fixedFontSize = value;
			}
		}

		public string MainFontFamilyName
		{
			get
			{
				return this.mainFontFamilyName;
			}
			set
			{
				this.mainFontFamilyName = value;
			}
		}

		public float MainFontSize
		{
			get
			{
				return this.mainFontSize;
			}
			set
			{
				this.mainFontSize = value;
			}
		}		

		#endregion		
	}
}
