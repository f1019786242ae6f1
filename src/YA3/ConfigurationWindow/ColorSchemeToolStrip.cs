/*
 * Shows a one-button tool strip whose drop-down lists every color scheme from AppearanceService,
 * each item drawn with the scheme's image and display name and tagged with its scheme id. Clicking
 * an item sets SelectedColorScheme, whose setter updates the button text and image and raises
 * SelectedColorSchemeChanged. The strip takes its text color from AppColors.FlatControl and
 * follows its Changed event until Dispose. It invalidates on focus changes so that
 * ColorSchemeToolStripRenderer can draw or clear its focus outline.
 */
using System;
using System.Windows.Forms;
using SyriFen.Controls;
using SyriFen.Controls.Library;
using SyriFen.Controls.Services;

namespace SyriFen.YA3.ConfigurationWindow
{
    public class ColorSchemeToolStrip : ClickThroughToolStrip
    {
        private readonly ToolStripDropDownButton dropDownButton;

        public event EventHandler SelectedColorSchemeChanged;

        public ColorSchemeToolStrip() : base()
        {
            InitializeComponent();

            // The renderer paints the rounded background, the outline and the focus outline.
            Renderer = new ColorSchemeToolStripRenderer();
            ForeColor = AppColors.FlatControl.Text.Color;
            // Keeps ForeColor and the button text color in step with the scheme; the subscription
            // is removed in Dispose.
            AppColors.FlatControl.Changed += OnFlatControlColorChanged;
            dropDownButton = new ToolStripDropDownButton();
            dropDownButton.DropDown = new RenderableContextMenuStrip();
            ((RenderableContextMenuStrip)dropDownButton.DropDown).ShowImageMargin = true;

            // Each item's Tag holds the scheme id, which OnDropDownItemClick reads back to select
            // the scheme.
            foreach (string schemeId in AppearanceService.EnumerateColorSchemes)
            {
                ToolStripItem item = new ToolStripMenuItem(GetSchemeText(schemeId), GetSchemeImage(schemeId), OnDropDownItemClick);
                item.Tag = schemeId;
                item.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                dropDownButton.DropDown.Items.Add(item);
            }
            // Reading Items[0] needs at least one color scheme, and with none the constructor
            // throws. Until SelectedColorScheme is set, the button shows the first scheme's name
            // and no image.
            dropDownButton.Text = dropDownButton.DropDown.Items[0].Text;
            dropDownButton.TextImageRelation = TextImageRelation.ImageBeforeText;
            // With AutoSize off, the width comes from ButtonWidth. The drop-down takes the
            // button's width as it is at this point, and later ButtonWidth changes do not resize
            // it.
            dropDownButton.AutoSize = false;
            dropDownButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            dropDownButton.ForeColor = ForeColor;
            dropDownButton.MouseDown += OnMouseDown;
            dropDownButton.DropDown.Width = dropDownButton.Width;
            Items.Add(dropDownButton);
        }

        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            // incoming call may have focused the call window, focus ourselves
            Focus();
        }

        private void OnFlatControlColorChanged(object sender, EventArgs e)
        {
            ForeColor = AppColors.FlatControl.Text.Color;
            dropDownButton.ForeColor = ForeColor;
        }

        /// <summary>
        /// Invalidate, because we draw a focus rectangle.
        /// </summary>
        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }

        /// <summary>
        /// Invalidate, because we draw a focus rectangle.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            Invalidate();
        }

        private static System.Drawing.Image GetSchemeImage(string schemeId)
        {
            return AppearanceService.ColorSchemeToImage(schemeId);
        }

        private static string GetSchemeText(string schemeId)
        {
            return AppearanceService.ColorSchemeToDisplayName(schemeId);
        }

        private void OnDropDownItemClick(object sender, EventArgs args)
        {
            if (sender is ToolStripMenuItem)
            {
                // An item without a string Tag yields a null id; only an id that differs from the
                // current one is applied.
                string schemeId = ((ToolStripMenuItem)sender).Tag as string;
                if (selectedColorScheme != schemeId)
                {
                    SelectedColorScheme = schemeId;
                    if (SelectedColorSchemeChanged != null)
                    {
                        SelectedColorSchemeChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        string selectedColorScheme;
        public string SelectedColorScheme
        {
            get
            {
                return selectedColorScheme;
            }
            set
            {
                // A value equal to the current id does nothing. Otherwise the button's text and
                // image are looked up again from AppearanceService and listeners are told, whether
                // the change came from a click or from code.
                if (selectedColorScheme != value)
                {
                    selectedColorScheme = value;
                    dropDownButton.Text = GetSchemeText(selectedColorScheme);
                    dropDownButton.Image = GetSchemeImage(selectedColorScheme);
                    if (SelectedColorSchemeChanged != null)
                    {
                        SelectedColorSchemeChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        public int ButtonWidth
        {
            get
            {
                if (dropDownButton != null)
                {
                    return dropDownButton.Width;
                }
                return 0;
            }
            set
            {
                if (dropDownButton != null)
                {
                    dropDownButton.Width = value;
                }
            }
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();

                // Detaching here stops color changes from reaching a disposed strip.
                AppColors.FlatControl.Changed -= OnFlatControlColorChanged;
            }

            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
    }
}
