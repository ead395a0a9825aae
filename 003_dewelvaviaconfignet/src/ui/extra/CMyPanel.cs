/*
 * A Panel that paints its own three-dimensional border, with the sides and style settable in the
 * designer.
 */
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace de.welvavia.config_net.ui.extra {
  public class CMyPanel : System.Windows.Forms.Panel {
    private Border3DSide borderSide;
    private Border3DStyle border3DStyle;

    public CMyPanel() {
      borderSide = Border3DSide.All;
      border3DStyle = Border3DStyle.Etched;
      // The built-in border is turned off, so only the border drawn in OnPaint appears.
      this.BorderStyle = BorderStyle.None;
    }

    [DefaultValue(Border3DSide.All)]
    [Bindable(true)]
    [Category("Border Options"), Description("Specifies the sides of the panel to apply a three-dimensional border to.")]
    public Border3DSide BorderSide {
      get {
        return borderSide;
      }
      set {
        // Invalidates only on an actual change, which triggers a repaint with the new sides.
        if (borderSide != value) {
          borderSide = value;
          this.Invalidate();
        }
      }
    }

    [Description("Specifies the style of the three-dimensional border.")]
    [DefaultValue(Border3DStyle.Etched)]
    [Bindable(true)]
    [Category("Border Options")]
    public Border3DStyle Border3DStyle {
      get {
        return border3DStyle;
      }
      set {
        if (border3DStyle != value) {
          border3DStyle = value;
          this.Invalidate();
        }
      }
    }

    protected override void OnPaint(PaintEventArgs e) {
      base.OnPaint(e);
      // Drawn after the base painting over the whole client rectangle, so the border lies on top
      // of the background.
      ControlPaint.DrawBorder3D(e.Graphics, this.ClientRectangle, border3DStyle, borderSide);
    }
  }
}
