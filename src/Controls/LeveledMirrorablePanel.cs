/*
 * Draws dotted tree-connector lines for a row whose data is a tree node, then lets the mirrorable
 * base panel paint. On each paint it walks from the node's level down to level 2 and places one
 * column every 13 pixels from an 8-pixel indent. Ancestor columns get a full-height line only when
 * that branch continues below. The node's own column gets an elbow at the stored mid-height, which
 * OnResize recomputes.
 */
namespace SyriFen.Controls
{
  using System.Drawing;
  using System.Drawing.Drawing2D;
  using System.Windows.Forms;
  using SyriFen.Controls.Library;
  using SyriFen.Controls.ListViewControl;

  public class LeveledMirrorablePanel : MirrorablePanel
  {
    private int dottedLineHalfHeight;
    private const int leftIndent = 8;
    private int leftCoord;
    private ListViewTreeNode node;
    private ListViewTreeBranch parent;
    public IRowData rowData;

    public LeveledMirrorablePanel()
    {
      dottedLineHalfHeight = 0;
      leftCoord = 0;
      // Seeds the elbow height from the initial size until the first resize recomputes it.
      dottedLineHalfHeight = Height / 2 + 2;
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      using(Pen pen = new Pen(AppColors.FlatControl.Text.Color))
      {
        pen.DashStyle = DashStyle.Dot;
        if(rowData != null)
        {
          if(rowData.IsFocused)
          {
            e.Graphics.DrawRectangle(AppColors.FlatControl.Focus.DottedPen, 0, 0, Width - 1, Height - 1);
          }
          // rowData.Data must be a ListViewTreeNode with a parent branch. The node and parent
          // fields are overwritten on every paint and serve as cursors for the walk.
          node = rowData.Data as ListViewTreeNode;
          parent = node.parent;
          int level = node.level;
          if(level > 1)
          {
            for(int i = level; i >= 2; i--)
            {
              // Level 3 gives column x=21 for i=3 and x=8 for i=2.
              leftCoord = ((i - 2) * 13) + leftIndent;
              if(i < level)
              {
                // An ancestor column continues only if its branch has a following peer branch, or
                // the branch's own parent has a first leaf. The cursor then moves up one branch
                // for the next column to the left.
                if(parent.nextPeerBranch != null || parent.parent != null && parent.parent.firstLeaf != null)
                {
                  e.Graphics.DrawLine(pen, leftCoord, 0, leftCoord, Height);
                }
                parent = parent.parent;
              }
              else
              {
                // The last node of its branch stops just below mid-height, forming an └ elbow; any
                // other node runs full height, forming ├.
                if(node == parent.lastNode)
                {
                  e.Graphics.DrawLine(pen, leftCoord, 0, leftCoord, dottedLineHalfHeight + 1);
                }
                else
                {
                  e.Graphics.DrawLine(pen, leftCoord, 0, leftCoord, Height);
                }
                e.Graphics.DrawLine(pen, leftCoord + 2, dottedLineHalfHeight, leftCoord + 8, dottedLineHalfHeight);
              }
            }
          }
        }
      }

      base.OnPaint(e);
    }

    protected override void OnPaintBackground(PaintEventArgs pevent)
    {
      if(RightToLeft == RightToLeft.Yes)
      {
        Graphics g = pevent.Graphics;

        // x=-1 lies outside the clip, so the clip is saved, cleared for the one-pixel fill and
        // restored before the base background paint.
        Region clip = g.Clip;
        g.ResetClip();
        g.FillRectangle(AppColors.FlatControl.Basis.SolidBrush, -1, 0, 1, Height);
        g.Clip = clip;
      }

      base.OnPaintBackground(pevent);
    }

    protected override void OnResize(System.EventArgs e)
    {
      dottedLineHalfHeight = Height / 2 + 1;
      base.OnResize(e);
    }
  }
}
