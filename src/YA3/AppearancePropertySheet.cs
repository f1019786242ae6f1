/*
 * Settings page for a configuration dialog where the user picks a color scheme, a surface style
 * (metal or glass), a startup language and whether names show first-name-first or last-name-first.
 * Initialize must run before the other members: it builds the child controls, fetches the
 * appearance, language and app-settings services from App.ServiceRegistry, loads their values into
 * the controls and subscribes to color and settings notifications. User edits stay pending and
 * raise Changed; Dirty compares them with the services, Save writes the differing ones back, and
 * Reset reloads everything from the services. Dispose drops the subscriptions, and SetDialogHolder
 * supplies where warnings and errors are shown.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SyriFen.Controls;
using SyriFen.Controls.Library;
using SyriFen.Controls.Services;
using SyriFen.Library;
using SyriFen.Framework;
using IPropertySheet = SyriFen.Framework.IPropertySheet;
using IDialogHolderClient = SyriFen.Framework.IDialogHolderClient;
using DialogHolder = SyriFen.Framework.DialogHolder;
using PropertySheetChangedEventHandler = SyriFen.Framework.PropertySheetChangedEventHandler;
using SyriFen.Application;
using App = SyriFen.Framework.App;
using PropertySheetChangedEventArgs = SyriFen.Framework.PropertySheetChangedEventArgs;
using SyriFen.YA3.ConfigurationWindow;
using NameDisplayFormat = SyriFen.Search.NameDisplayFormat;

namespace SyriFen.YA3
{
    public class AppearancePropertySheet : UserControl, IPropertySheet, IDialogHolderClient
    {
        #region Variables
        private Container components = null;
        /// <summary>
        /// Set at the start of Dispose so notification handlers arriving during or after teardown
        /// return without touching disposed controls.
        /// </summary>
        private bool disposed;
        private DialogInnerPanel dialogInnerPanel;
        private FlatLabel label;
        private FlatLabel label1;
        private ComboBoxControl languageCombo;
        private AppearanceService appearanceService;
        private LanguageService languageService;
        private string name;
        private RadioButtonControl radioButtonLast;
        private RadioButtonControl radioButtonFirst;
        private AppSettingsService appsettingsservice;
        /// <summary>
        /// Name order last read from or written to the settings service; Dirty and
        /// OnAppSettingsServiceChanged compare the radio buttons against it.
        /// </summary>
        private NameDisplayFormat defaultnameformat;
        DialogHolder theDialogHolder;
        /// <summary>
        /// Language saved as the startup language, while currentLanguage holds the combo's pending
        /// pick until Save copies it here.
        /// </summary>
        Language storedLanguage;
        private FlatLabel label2;
        private FlatLabel label3;
        private SyriFen.YA3.ConfigurationWindow.ColorSchemeToolStrip colorSchemeToolStrip1;
        private ComboBoxControl styleComboBoxControl;
        private FlatLabel flatLabel1;
        Language currentLanguage;
        #endregion

        #region Constructors

        public AppearancePropertySheet(string name)
		{
			// Outside this branch the child controls are created by Initialize, not by the
			// constructor.
			if (DesignMode)
			{
				// initialize child controls only - not my own
				InitializeComponent();
			}
			this.name = name;
		}

        #endregion

        #region Methods

        /// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
            try
            {
                // Flagged before unsubscribing so a handler that still runs sees the control as
                // gone.
                disposed = true;
                if (disposing)
                {
                    Gfx.DoDispose(components);

                    // A fresh delegate unsubscribes because delegate equality compares target and
                    // method.
                    AppColors.Changed -= new MethodInvoker(OnStockPaintObjectsChanged);

                    if (this.appsettingsservice != null)
                    {
                        this.appsettingsservice.Changed -= new AppSettingsService.AppSettingsChangedEventHandler(this.OnAppSettingsServiceChanged);
                        this.appsettingsservice = null;
                    }
                }
            }
            finally
            {
                // In the finally block so base disposal still happens if an unsubscribe throws.
                base.Dispose(disposing);
            }
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AppearancePropertySheet));
            this.dialogInnerPanel = new SyriFen.Controls.DialogInnerPanel();
            this.flatLabel1 = new SyriFen.Controls.FlatLabel();
            this.styleComboBoxControl = new SyriFen.Controls.ComboBoxControl();
            this.label2 = new SyriFen.Controls.FlatLabel();
            this.radioButtonLast = new SyriFen.Controls.RadioButtonControl();
            this.radioButtonFirst = new SyriFen.Controls.RadioButtonControl();
            this.label3 = new SyriFen.Controls.FlatLabel();
            this.label1 = new SyriFen.Controls.FlatLabel();
            this.label = new SyriFen.Controls.FlatLabel();
            this.languageCombo = new SyriFen.Controls.ComboBoxControl();
            this.colorSchemeToolStrip1 = new SyriFen.YA3.ConfigurationWindow.ColorSchemeToolStrip();
            this.dialogInnerPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // dialogInnerPanel
            // 
            this.dialogInnerPanel.Controls.Add(this.flatLabel1);
            this.dialogInnerPanel.Controls.Add(this.styleComboBoxControl);
            this.dialogInnerPanel.Controls.Add(this.colorSchemeToolStrip1);
            this.dialogInnerPanel.Controls.Add(this.languageCombo);
            this.dialogInnerPanel.Controls.Add(this.label2);
            this.dialogInnerPanel.Controls.Add(this.radioButtonLast);
            this.dialogInnerPanel.Controls.Add(this.radioButtonFirst);
            this.dialogInnerPanel.Controls.Add(this.label3);
            this.dialogInnerPanel.Controls.Add(this.label1);
            this.dialogInnerPanel.Controls.Add(this.label);
            this.dialogInnerPanel.CurveHeight = 5;
            resources.ApplyResources(this.dialogInnerPanel, "dialogInnerPanel");
            this.dialogInnerPanel.Name = "dialogInnerPanel";
            // 
            // flatLabel1
            // 
            resources.ApplyResources(this.flatLabel1, "flatLabel1");
            this.flatLabel1.Name = "flatLabel1";
            this.flatLabel1.WordWrap = false;
            // 
            // styleComboBoxControl
            // 
            this.styleComboBoxControl.Border = true;
            this.styleComboBoxControl.DisplayMode = SyriFen.Controls.ComboBoxControlDisplayMode.Short;
            this.styleComboBoxControl.DropDownStyle = ComboBoxStyle.DropDownList;
            this.styleComboBoxControl.DropDownWidth = 145;
            this.styleComboBoxControl.ItemStyle = SyriFen.Controls.ComboBoxItemBackgroundStyle.MultiColor;
            resources.ApplyResources(this.styleComboBoxControl, "styleComboBoxControl");
            this.styleComboBoxControl.MaxTextLength = 32767;
            this.styleComboBoxControl.Name = "styleComboBoxControl";
            this.styleComboBoxControl.SelectionStart = 0;
            this.styleComboBoxControl.Style = SyriFen.Controls.ComboBoxControlStyle.Flat;
            this.styleComboBoxControl.TextAlignment = StringAlignment.Center;
            this.styleComboBoxControl.SelectedIndexChanged += new EventHandler(this.OnSelectedStyleChanged);
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            this.label2.WordWrap = false;
            // 
            // radioButtonLast
            // 
            this.radioButtonLast.ForeColor = SystemColors.ControlText;
            resources.ApplyResources(this.radioButtonLast, "radioButtonLast");
            this.radioButtonLast.Name = "radioButtonLast";
            this.radioButtonLast.CheckedChanged += new EventHandler(this.radioButtonLast_CheckedChanged);
            // 
            // radioButtonFirst
            // 
            this.radioButtonFirst.ForeColor = SystemColors.ControlText;
            resources.ApplyResources(this.radioButtonFirst, "radioButtonFirst");
            this.radioButtonFirst.Name = "radioButtonFirst";
            this.radioButtonFirst.CheckedChanged += new EventHandler(this.radioButtonFirst_CheckedChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            this.label3.WordWrap = false;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.label1.WordWrap = false;
            // 
            // label
            // 
            resources.ApplyResources(this.label, "label");
            this.label.Name = "label";
            this.label.WordWrap = false;
            // 
            // languageCombo
            // 
            this.languageCombo.BackColor = Color.FromArgb(248, 175, 135);
            this.languageCombo.Border = true;
            this.languageCombo.DisplayMode = SyriFen.Controls.ComboBoxControlDisplayMode.Short;
            this.languageCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.languageCombo.DropDownWidth = 145;
            this.languageCombo.ItemStyle = SyriFen.Controls.ComboBoxItemBackgroundStyle.MultiColor;
            resources.ApplyResources(this.languageCombo, "languageCombo");
            this.languageCombo.MaxTextLength = 32767;
            this.languageCombo.Name = "languageCombo";
            this.languageCombo.SelectionStart = 0;
            this.languageCombo.Style = SyriFen.Controls.ComboBoxControlStyle.Flat;
            this.languageCombo.TextAlignment = StringAlignment.Center;
            this.languageCombo.SelectionChangeCommitted += new EventHandler(this.OnLanguageComboSelectedIndexChanged);
            // 
            // colorSchemeToolStrip1
            // 
            this.colorSchemeToolStrip1.ButtonWidth = 139;
            resources.ApplyResources(this.colorSchemeToolStrip1, "colorSchemeToolStrip1");
            this.colorSchemeToolStrip1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.colorSchemeToolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.colorSchemeToolStrip1.Name = "colorSchemeToolStrip1";
            this.colorSchemeToolStrip1.SelectedColorScheme = null;
            this.colorSchemeToolStrip1.TabStop = true;
            this.colorSchemeToolStrip1.SelectedColorSchemeChanged += new System.EventHandler(this.OnSelectedColorSchemeChanged);
            // 
            // AppearancePropertySheet
            // 
            this.Controls.Add(this.dialogInnerPanel);
            this.Name = "AppearancePropertySheet";
            resources.ApplyResources(this, "$this");
            this.dialogInnerPanel.ResumeLayout(false);
            this.dialogInnerPanel.PerformLayout();
            this.ResumeLayout(false);

        }

		#endregion

        #region Private Methods
        /// <summary>
        /// Relies on storedLanguage already being set, which Initialize does before calling this.
        /// </summary>
        private void InitializeLanguageCombo()
        {
            Language[] installedLanguages = this.languageService.GetInstalledLanguages();
            // A null result from the service is treated as no installed languages, leaving the
            // combo empty.
            if (installedLanguages == null)
                installedLanguages = new Language[0];
            foreach (Language installedLanguage in installedLanguages)
            {
                this.languageCombo.Items.Add(installedLanguage);
            }
            this.languageCombo.SelectedItem = this.storedLanguage;
        }

        [System.Runtime.Remoting.Messaging.OneWay]
        private void OnStockPaintObjectsChanged()
        {
            if (disposed)
            {
                return;
            }

            // Re-reads the shared flat-control color so both combos follow scheme changes;
            // Initialize calls this once directly, which also replaces the fixed designer color on
            // languageCombo.
            this.styleComboBoxControl.BackColor = AppColors.FlatControl.Basis.Color;
            this.styleComboBoxControl.Invalidate();

            this.languageCombo.BackColor = AppColors.FlatControl.Basis.Color;
            this.languageCombo.Invalidate();

        }

        private void FireEvent()
		{
			PropertySheetChangedEventArgs args = new PropertySheetChangedEventArgs();
			// Does nothing when no listener is attached.
			if (Changed != null)
				Changed(this, args);
		}

        private void OnAppSettingsServiceChanged(object sender, AppSettingsChangedEventArgs args)
        {
            if (disposed)
                return;

            // && binds tighter than ||, so this adopts an outside change only when the radios
            // still match the stored format, meaning the user has no unsaved name-order edit.
            // Example: stored FirstMiddleLast with radioButtonFirst checked, service now reports
            // LastFirstMiddle: the stored format is updated and radioButtonLast gets checked.
            if (((this.defaultnameformat == NameDisplayFormat.FirstMiddleLast)
                && (this.radioButtonFirst.Checked))
                || (this.defaultnameformat == NameDisplayFormat.LastFirstMiddle)
                && (this.radioButtonLast.Checked))
            {
                this.defaultnameformat = this.appsettingsservice.DefaultNameFormat;
                if (this.appsettingsservice.DefaultNameFormat == NameDisplayFormat.FirstMiddleLast)
                {
                    // If the matching radio is already checked, no CheckedChanged will occur, so
                    // Changed is raised directly to still report the change.
                    if (this.radioButtonFirst.Checked == true)
                        FireEvent();
                    else
                        this.radioButtonFirst.Checked = true;
                }
                else
                {
                    if (this.radioButtonLast.Checked == true)
                        FireEvent();
                    else
                        this.radioButtonLast.Checked = true;
                }
            }
        }
        #endregion

        #region ControlEvent
        private void radioButtonFirst_CheckedChanged(object sender, EventArgs e)
        {
            FireEvent();
        }

        private void radioButtonLast_CheckedChanged(object sender, EventArgs e)
        {
            FireEvent();
        }

        private void OnLanguageComboSelectedIndexChanged(object sender, EventArgs e)
        {
            Language newlanguage = this.languageCombo.SelectedItem as Language;
            // Only a different pick is recorded and warned about; reselecting the current language
            // just raises Changed. The warning needs theDialogHolder from SetDialogHolder.
            if (!newlanguage.Equals(this.currentLanguage))
            {
                this.currentLanguage = newlanguage;
                MessageBoxForm bf = SyriFen.Controls.MessageHelper.ShowMessage("appearancewarning",
                    "warninguppercase",
                    "changelanguage",
                    null,
                    ResourceHelper.GetResourceManager());

                this.theDialogHolder.Dialog = bf;
            }
            FireEvent();
        }
        #endregion

        #region IPropertySheet Members

        public event PropertySheetChangedEventHandler Changed;

        public void Initialize()
        {
            // Must come first, since every later step uses the child controls.
            InitializeComponent();
            this.label.Text = LocalizationHelper.ReplaceProductName(this.label.Text);

            this.appearanceService = (AppearanceService)App.ServiceRegistry.Lookup(typeof(Controls.Services.AppearanceService).FullName);
            colorSchemeToolStrip1.SelectedColorScheme = appearanceService.Scheme;

            this.styleComboBoxControl.Items.Clear();
            
            // Item order matters: index 0 maps to SilverMetal and index 1 to BlackGlass in
            // OnSelectedStyleChanged and Reset.
            this.styleComboBoxControl.Items.Add(LocalizationHelper.LoadString("metal", ResourceHelper.GetResourceManager()));
            
            this.styleComboBoxControl.Items.Add(LocalizationHelper.LoadString("glass", ResourceHelper.GetResourceManager()));
            
                
            // Selecting the index runs OnSelectedStyleChanged, which is how selectedSurfaceStyle
            // gets its starting value.
            if (this.appearanceService.SurfaceStyle == SurfaceStyle.BlackGlass)
            {
                this.styleComboBoxControl.SelectedIndex = 1;
            }
            else
            {
                this.styleComboBoxControl.SelectedIndex = 0;
            }

            this.languageService = (LanguageService)App.ServiceRegistry.Lookup(typeof(LanguageService).FullName);
            // Both language fields start equal so the language part of Dirty starts false.
            this.storedLanguage = this.languageService.StartupLanguage;
            this.currentLanguage = this.storedLanguage;
            InitializeLanguageCombo();

            // Subscribe, then apply the current colors at once instead of waiting for the first
            // change.
            AppColors.Changed += new MethodInvoker(this.OnStockPaintObjectsChanged);
            OnStockPaintObjectsChanged();

            this.appsettingsservice = (AppSettingsService)App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName);
            this.defaultnameformat = appsettingsservice.DefaultNameFormat;
            // Radios are set before subscribing to settings changes, so this initial selection
            // cannot trigger OnAppSettingsServiceChanged.
            if (this.defaultnameformat == NameDisplayFormat.FirstMiddleLast)
            {
                this.radioButtonFirst.Checked = true;
            }
            else
            {
                this.radioButtonLast.Checked = true;
            }
            this.appsettingsservice.Changed += new AppSettingsService.AppSettingsChangedEventHandler(this.OnAppSettingsServiceChanged);
        }

        Panel IPropertySheet.Content
        {
            get { return this.dialogInnerPanel; }
        }

        string IPropertySheet.SortName
        {
            get { return "Appearance"; }
        }

        bool IPropertySheet.Dirty
        {
            get 
            {
                // True when any pending choice differs from its baseline: scheme, language, name
                // order or surface style. Example: defaultnameformat FirstMiddleLast with
                // radioButtonLast checked gives true.
                if ((this.colorSchemeToolStrip1.SelectedColorScheme != this.appearanceService.Scheme)
                    || !this.currentLanguage.Equals(this.storedLanguage)
                    || (((this.defaultnameformat == NameDisplayFormat.FirstMiddleLast)
                        && (this.radioButtonLast.Checked))
                    || ((this.defaultnameformat == NameDisplayFormat.LastFirstMiddle)
                        && (this.radioButtonFirst.Checked))
                        || (this.selectedSurfaceStyle != this.appearanceService.SurfaceStyle)
                       )
                    )
                    return true;
                else
                    return false;
            }
        }

        string IPropertySheet.Name
        {
            get { return this.name; }
        }

        void IPropertySheet.Reset()
        {
            // Discards pending edits by reloading controls and baselines from the services.
            this.colorSchemeToolStrip1.SelectedColorScheme = this.appearanceService.Scheme;
            if (this.appearanceService.SurfaceStyle == SurfaceStyle.BlackGlass)
            {
                this.styleComboBoxControl.SelectedIndex = 1;
            }
            else
            {
                this.styleComboBoxControl.SelectedIndex = 0;
            }
            this.radioButtonFirst.Checked = (this.appsettingsservice.DefaultNameFormat == NameDisplayFormat.FirstMiddleLast);
            // Set explicitly as the inverse so exactly one radio ends up checked.
            this.radioButtonLast.Checked = (!this.radioButtonFirst.Checked);

            this.languageCombo.SelectedItem = this.languageService.StartupLanguage;
            this.defaultnameformat = this.appsettingsservice.DefaultNameFormat;
            this.storedLanguage = this.languageService.StartupLanguage;
            this.currentLanguage = this.storedLanguage;
            
            // Reset directly, since selecting an index above only reaches the handler's assignment
            // when the index maps to a different style.
            this.selectedSurfaceStyle = appearanceService.SurfaceStyle;
        }
             
        /// <summary>
        /// Values are loaded in Initialize, so nothing happens here.
        /// </summary>
        void IPropertySheet.Load()
        {

        }
        
        bool IPropertySheet.Validate()
        {
            return true;
        }

        void IPropertySheet.Save()
        {
            // The name format is written every time, outside the try, whether or not it changed.
            if (radioButtonFirst.Checked)
            {
                this.defaultnameformat = NameDisplayFormat.FirstMiddleLast;
            }
            else
            {
                this.defaultnameformat = NameDisplayFormat.LastFirstMiddle;
            }
            this.appsettingsservice.DefaultNameFormat = this.defaultnameformat;
            try
            {
                // Each setting is written only when it differs from the service, with Changed
                // raised after each write.
                if (colorSchemeToolStrip1.SelectedColorScheme != appearanceService.Scheme)
                {
                    this.appearanceService.Scheme = colorSchemeToolStrip1.SelectedColorScheme;
                    this.FireEvent();
                }
                
                if (!this.currentLanguage.Equals(this.storedLanguage))
                {
                    // Baseline updated before the service write so Dirty sees the language as
                    // saved.
                    this.storedLanguage = this.currentLanguage;
                    this.languageService.StartupLanguage = this.storedLanguage;
                    this.FireEvent();
                }
                if (this.selectedSurfaceStyle != appearanceService.SurfaceStyle)
                {
                    this.appearanceService.SurfaceStyle = selectedSurfaceStyle;
                    FireEvent();
                }
            }
            catch (Exception e1)
            {
                // Settings written before the failing step remain saved; the error dialog shows
                // the full exception text.
                Log.LogError("AppearancePropertySheet", "Problem saving settings", e1);
                MessageBoxForm bf = SyriFen.Controls.MessageHelper.ShowMessage("errorappearance",
                    "erroruppercase",
                    "configwinproblemsavingsettings",
                    e1.ToString(),
                    ResourceHelper.GetResourceManager());

                this.theDialogHolder.Dialog = bf;
            }
        }

        bool IPropertySheet.QueryClose()
        {
            return true;
        }

        void IDialogHolderClient.SetDialogHolder(DialogHolder dialogHolder)
		{
			this.theDialogHolder = dialogHolder;
		}
        #endregion

        private void OnSelectedColorSchemeChanged(object sender, EventArgs e)
        {
            this.FireEvent();
        }

        private SurfaceStyle selectedSurfaceStyle;
        private void OnSelectedStyleChanged(object sender, EventArgs e)
        {
            // Changed is raised only when the style actually changes; any index other than 0 or 1,
            // such as no selection, is ignored.
            if (this.styleComboBoxControl.SelectedIndex == 0)
            {
                if (this.selectedSurfaceStyle != SurfaceStyle.SilverMetal)
                {
                    this.selectedSurfaceStyle = SurfaceStyle.SilverMetal;
                    this.FireEvent();
                }
            }
            else if (this.styleComboBoxControl.SelectedIndex == 1)
            {
                if (this.selectedSurfaceStyle != SurfaceStyle.BlackGlass)
                {
                    this.selectedSurfaceStyle = SurfaceStyle.BlackGlass;
                    this.FireEvent();
                }
            }
        }
    }
}
