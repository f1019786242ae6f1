/*
 * Context menu strip that takes the global ToolStripManager renderer when constructed, so it
 * paints like other strips.
 */
using System.Windows.Forms;

namespace SyriFen.Controls {
  public class RenderableContextMenuStrip : ContextMenuStrip {
    public RenderableContextMenuStrip(System.ComponentModel.IContainer container)
      : base(container) {
      this.Renderer = ToolStripManager.Renderer;
    }

    public RenderableContextMenuStrip()
      : base() {
      this.Renderer = ToolStripManager.Renderer;
    }
  }
}
