// Stand-in for XCtrls.BitmapButton from the XCtrls control library, which no package registry
// serves. A plain Button with the members the designer code sets; it shows the normal, mouse-over,
// focused, pressed and inactive image for its state. The border, shadow and text layout settings
// are kept but not drawn.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace XCtrls
{
	public class BitmapButton : Button
	{
		private Image _imageNormal;
		private Image _imageFocused;
		private Image _imageMouseOver;
		private Image _imagePressed;
		private Image _imageInactive;
		private bool _mouseOver;
		private bool _pressed;

		public Color BorderColor { get; set; }
		public Color ImageBorderColor { get; set; }
		public Color InnerBorderColor { get; set; }
		public Color InnerBorderColor_Focus { get; set; }
		public Color InnerBorderColor_MouseOver { get; set; }
		public bool FocusRectangleEnabled { get; set; }
		public bool ImageBorderEnabled { get; set; }
		public bool ImageDropShadow { get; set; }
		public bool OffsetPressedContent { get; set; }
		public bool StretchImage { get; set; }
		public bool TextDropShadow { get; set; }
		public Rectangle TextLocationRectangle { get; set; }
		public Rectangle TextLocationRectanglePressed { get; set; }
		public StringFormat TextStringFormatRect { get; set; }

		public Image ImageNormal { get { return _imageNormal; } set { _imageNormal = value; ShowStateImage(); } }
		public Image ImageFocused { get { return _imageFocused; } set { _imageFocused = value; ShowStateImage(); } }
		public Image ImageMouseOver { get { return _imageMouseOver; } set { _imageMouseOver = value; ShowStateImage(); } }
		public Image ImagePressed { get { return _imagePressed; } set { _imagePressed = value; ShowStateImage(); } }
		public Image ImageInactive { get { return _imageInactive; } set { _imageInactive = value; ShowStateImage(); } }

		/// <summary>
		/// Picks the image of the current state; a state without an image falls back to the normal one.
		/// </summary>
		private void ShowStateImage()
		{
			Image image = null;
			if (!Enabled) image = _imageInactive;
			else if (_pressed) image = _imagePressed;
			else if (_mouseOver) image = _imageMouseOver;
			else if (Focused) image = _imageFocused;
			Image = image ?? _imageNormal;
		}

		protected override void OnEnabledChanged(EventArgs e) { base.OnEnabledChanged(e); ShowStateImage(); }
		protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); ShowStateImage(); }
		protected override void OnLostFocus(EventArgs e) { base.OnLostFocus(e); ShowStateImage(); }
		protected override void OnMouseEnter(EventArgs e) { _mouseOver = true; base.OnMouseEnter(e); ShowStateImage(); }
		protected override void OnMouseLeave(EventArgs e) { _mouseOver = false; base.OnMouseLeave(e); ShowStateImage(); }
		protected override void OnMouseDown(MouseEventArgs e) { _pressed = true; base.OnMouseDown(e); ShowStateImage(); }
		protected override void OnMouseUp(MouseEventArgs e) { _pressed = false; base.OnMouseUp(e); ShowStateImage(); }
	}
}
