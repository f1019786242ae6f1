/*
 * ToolStrip renderer that shows each item it handles with its image recolored to the current
 * shutter color. Each item's original image is stored once, and a recolored copy is made from it.
 * Appearance or color changes rebuild every copy from the originals, and each render puts the
 * current copy back on the item before drawing. The subscriptions made in Initialize are removed
 * when the strip is disposed or given another renderer.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SyriFen.Controls.Library;
using SyriFen.Controls.Services;

namespace SyriFen.Controls {

public class ShutterToolStripRenderer : ToolStripRenderer {
    /// <summary>
    /// Recolored image shown for each item; rebuilt on every appearance or color change.
    /// </summary>
    private readonly Dictionary<ToolStripItem, Image> coloredImages = new Dictionary<ToolStripItem, Image>();
    /// <summary>
    /// Each item's image as first seen; it is the source for every recoloring.
    /// </summary>
    private readonly Dictionary<ToolStripItem, Image> originalImages = new Dictionary<ToolStripItem, Image>();

    protected override void Initialize(ToolStrip toolStrip) {
      base.Initialize(toolStrip);

      toolStrip.BackColor = Color.Transparent;

      AppearanceService.Instance.Change +=
        new AppearanceService.AppearanceChanged(OnAppearanceServiceChanged);
      AppColors.Surface.Changed +=
        new System.EventHandler(OnShutterColorChanged);
      AppColors.FlatArea.Changed +=
        new System.EventHandler(OnShutterColorChanged);
      toolStrip.Disposed += OnToolStripDisposed;
      toolStrip.RendererChanged += OnToolStripRendererChanged;
    }

    private void OnToolStripRendererChanged(object sender, System.EventArgs e) {
      // Switching the strip to another renderer detaches this one as if the strip were disposed.
      if(((ToolStrip)sender).Renderer != this) {
        OnToolStripDisposed(sender, e);
      }
    }

    private void OnToolStripDisposed(object sender, System.EventArgs e) {
      ToolStrip toolStrip = (ToolStrip)sender;
      toolStrip.Disposed -= OnToolStripDisposed;
      toolStrip.RendererChanged -= OnToolStripRendererChanged;
      AppearanceService.Instance.Change -=
        new AppearanceService.AppearanceChanged(OnAppearanceServiceChanged);
      AppColors.Surface.Changed -=
        new System.EventHandler(OnShutterColorChanged);
      AppColors.FlatArea.Changed -=
        new System.EventHandler(OnShutterColorChanged);
    }

    private AppColor GetShutterColor() {
      // The BlackGlass surface style uses the Surface color; every other style uses FlatArea.
      return
        AppearanceService.Instance.SurfaceStyle == SurfaceStyle.BlackGlass
          ? AppColors.Surface
          : AppColors.FlatArea;
    }

    private void OnAppearanceServiceChanged() {
      foreach(KeyValuePair<ToolStripItem, Image> pair in originalImages) {
        // Recoloring from the originals, never from the previous copies, means repeated changes do
        // not compound.
        coloredImages[pair.Key] = GetShutterColor().ReplaceColor(pair.Value);
      }
    }

    private void OnShutterColorChanged(object sender, System.EventArgs e) {
      foreach(KeyValuePair<ToolStripItem, Image> pair in originalImages) {
        coloredImages[pair.Key] = GetShutterColor().ReplaceColor(pair.Value);
      }
    }

    protected override void InitializeItem(ToolStripItem item) {
      base.InitializeItem(item);
      // Dictionary.Add throws for a key already present, so each item must be initialized only
      // once. The check in OnRenderItemImage guards the render path.
      originalImages.Add(item,
                         item.Image);
      coloredImages.Add(item,
                        GetShutterColor().ReplaceColor(item.Image));
      item.Image = coloredImages[item];
    }

    protected override void OnRenderItemImage(ToolStripItemImageRenderEventArgs e) {
      // The image is put back before each render so the item shows the latest recolored version.
      // Mono's ToolStrip, unlike .NET's, does not pass the items it already holds to
      // InitializeItem when the renderer is set, so an item is initialized at its first render.
      if(!coloredImages.ContainsKey(e.Item)) {
        InitializeItem(e.Item);
      }
      e.Item.Image = coloredImages[e.Item];
      base.OnRenderItemImage(e);
    }
  }
}
