/*
 * A double-buffered panel that asks for a mirrored right-to-left native window when RightToLeft is
 * Yes outside design mode. After painting, it asks a RowControlBase parent to paint focus on top.
 * CreateParams is read when the window handle is created.
 */
namespace SyriFen.Controls
{
  using System.ComponentModel;
  using System.Windows.Forms;
  using SyriFen.Controls.ListViewControl;

  public class MirrorablePanel:Panel
  {
    private Container components;
    private const int WS_EX_LAYOUTRTL = 0x400000; // Retain RTL layout when parent layout changes
    private const int WS_EX_NOINHERITLAYOUT = 0x100000; // Do not inherit layout according to parent

    public MirrorablePanel()
    {
      InitializeComponent();
      DoubleBuffered = true;
    }

    protected override CreateParams CreateParams
    {
      get
      {
        CreateParams p = base.CreateParams;
        if(!DesignMode && RightToLeft == RightToLeft.Yes)
        {
          p.ExStyle |= WS_EX_LAYOUTRTL | WS_EX_NOINHERITLAYOUT;
        }
        return p;
      }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      // Base painting runs first, so the parent's focus drawing ends up over the panel's content.
      base.OnPaint(e);
      RowControlBase parent = this.Parent as RowControlBase;
      if(parent != null)
      {
        parent.PaintFocus(e);
      }
    }

    protected override void Dispose(bool disposing)
    {
      if(disposing)
      {
        if(components != null)
          components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      components = new Container();
    }
  }
}
