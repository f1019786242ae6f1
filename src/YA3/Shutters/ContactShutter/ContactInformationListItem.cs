/*
 * A row control that shows and edits one contact-information entry: its kind (phone, e-mail,
 * messenger or communicator), label, value, account code, favourite flag and default marker. The
 * list calls Update to bind a ContactInformationListData row, or null to blank the row. Edits flow
 * back into that row object through FinishEditing and the per-editor handlers, which raise
 * DataChanged so the owner can save. For messenger and communicator entries that have known
 * presence contacts, a drop-down of contacts replaces the free-text value editor. A static icon
 * cache is shared by every instance and recoloured whenever the application colours change.
 */
using Microsoft.Win32;

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using SyriFen.Contacts;
using SyriFen.Controls;
using SyriFen.Controls.ListViewControl;
using SyriFen.Controls.Library;
using SyriFen.Framework;
using SyriFen.Library;
using SyriFen.Presence;
using nhC = SyriFen.Contacts;
using nhM = SyriFen.MSN;

namespace SyriFen.YA3.Shutters.ContactShutter
{
   public class ContactInformationListItem : RowControlBase
   {
      #region members

      Panel       panel1;
      Panel       panel2;
      PictureBox  pictureBox1;
      FlatLabel   defaultLabel;
      CheckBoxControl favoriteCheckBox;
      MirrorablePanel mirroredPanel;
      EditLabelControl acEditLabel;
      EditLabelControl valueEditLabel;
      EditLabelControl labelEditLabel;
      ComboBoxControl comboBoxControl1;
      ComboBoxControl comboBoxControlValues;

      /// <summary>
      /// Shared by all instances and filled once by LoadIcons. Each colour change rewrites every
      /// entry in place, so the recolouring applies to all rows at once.
      /// </summary>
      static Dictionary<ContactInfoType, Image> infoTypeIcons;

      /// <summary>
      /// Looked up once in the constructor from the service registry. It supplies the presence
      /// contact list that decides whether the value drop-down is used and what it contains.
      /// </summary>
      readonly IMSNMessengerService msnMessengerService;
      /// <summary>
      /// Invoked with three string keys: a lowercase title, an uppercase title and a message. It is
      /// added to only through SubscribeToMessengerWarning.
      /// </summary>
      ContactInformationWindow.MessengerListItemWarning MessengerWarning;

      /// <summary>
      /// Stays true until the messenger value combo box is filled, so PrepareValueComboBox runs
      /// once per binding or kind change even though Update runs many times.
      /// </summary>
      bool firstRun;

      #endregion

      #region events

      /// <summary>
      /// Raised after the label, value, favourite flag, picked contact or kind is written into the
      /// bound row. Committing the account code updates the row without raising it.
      /// </summary>
      public event EventHandler DataChanged;

      #endregion

      /// <summary>
      /// The order of calls matters here. The designer controls must exist before the value
      /// drop-down is built over valueEditLabel. The icons must be loaded before the colour handler
      /// and PopulateComboBox index the icon dictionary. Any exception is logged and swallowed, so
      /// a partly built control can still reach the list.
      /// </summary>
      public ContactInformationListItem()
      {
         firstRun = true;
         try
         {
            InitializeComponent();
            InitializeImpossibleToPlaceComponent();
            LoadIcons();
            msnMessengerService = (IMSNMessengerService)App.ServiceRegistry.Lookup( typeof( nhM.MSNMessengerService ).FullName );
            AppColors.Changed += OnStockPaintObjectsChanged;
            OnStockPaintObjectsChanged();
            PopulateComboBox();

            // Overrides the designer's 32767 limit for labels only. Value limits are set per kind
            // in Update.
            labelEditLabel.MaxLength = 127;

            GotFocus += OnControlGotFocus;

            ResizeColumns();
         }
         catch(Exception ex)
         {
            SyriFen.Application.Log.LogError( "ContactInformationListItem", "Constructor failed:", ex );
         }
      }

      #region component designer

      /// <summary>
      /// Builds the designer layout. Every child is placed inside mirroredPanel, and the kind combo
      /// sits inside panel1. Several children route MouseDown to FocusThenClick so that clicking
      /// anywhere on the row focuses it.
      /// </summary>
      void InitializeComponent()
      {
         ComponentResourceManager resources = new ComponentResourceManager( typeof( ContactInformationListItem ) );
         valueEditLabel = new EditLabelControl();
         labelEditLabel = new EditLabelControl();
         comboBoxControl1 = new ComboBoxControl();
         defaultLabel = new FlatLabel();
         panel1 = new Panel();
         pictureBox1 = new PictureBox();
         favoriteCheckBox = new CheckBoxControl();
         acEditLabel = new EditLabelControl();
         mirroredPanel = new MirrorablePanel();
         panel1.SuspendLayout();
         ( (ISupportInitialize)pictureBox1 ).BeginInit();
         mirroredPanel.SuspendLayout();
         SuspendLayout();
         //
         // valueEditLabel
         //
         resources.ApplyResources( valueEditLabel, "valueEditLabel" );
         valueEditLabel.AutoHideEmptyEdit = false;
         valueEditLabel.BackColor = SystemColors.Control;
         valueEditLabel.EditLabel = true;
         valueEditLabel.EditOnDoubleClick = false;
         valueEditLabel.EmptyLabel = "";
         valueEditLabel.GrayPaint = true;
         valueEditLabel.MaxLength = 32767;
         valueEditLabel.Multiline = false;
         valueEditLabel.Name = "valueEditLabel";
         valueEditLabel.SelectBeforeEdit = false;
         valueEditLabel.TextAlign = ContentAlignment.MiddleLeft;
         valueEditLabel.Click += new EventHandler( OnEditLabelClick );
         valueEditLabel.LostFocus += new EventHandler( OnEditableLabelLostFocus );
         valueEditLabel.GotFocus += new EventHandler( OnEditableLabelGotFocus );
         valueEditLabel.FinishedEditing += new EventHandler( OnValueEditLabelFinishedEditing );
         //
         // labelEditLabel
         //
         labelEditLabel.AutoHideEmptyEdit = false;
         labelEditLabel.BackColor = SystemColors.Control;
         labelEditLabel.EditLabel = true;
         labelEditLabel.EditOnDoubleClick = false;
         labelEditLabel.EmptyLabel = "";
         labelEditLabel.GrayPaint = true;
         resources.ApplyResources( labelEditLabel, "labelEditLabel" );
         labelEditLabel.MaxLength = 32767;
         labelEditLabel.Multiline = false;
         labelEditLabel.Name = "labelEditLabel";
         labelEditLabel.SelectBeforeEdit = false;
         labelEditLabel.TextAlign = ContentAlignment.MiddleLeft;
         labelEditLabel.Click += new EventHandler( OnEditLabelClick );
         labelEditLabel.LostFocus += new EventHandler( OnEditableLabelLostFocus );
         labelEditLabel.GotFocus += new EventHandler( OnEditableLabelGotFocus );
         labelEditLabel.FinishedEditing += new EventHandler( OnLabelEditLabelFinishedEditing );
         //
         // comboBoxControl1
         //
         comboBoxControl1.BackColor = Color.FromArgb( 248, 175, 135 );
         comboBoxControl1.DisplayMode = ComboBoxControlDisplayMode.Tall;
         comboBoxControl1.DropDownStyle = ComboBoxStyle.DropDownList;
         comboBoxControl1.DropDownWidth = 200;
         comboBoxControl1.ItemStyle = ComboBoxItemBackgroundStyle.MultiColor;
         resources.ApplyResources( comboBoxControl1, "comboBoxControl1" );
         comboBoxControl1.MaxTextLength = 32767;
         comboBoxControl1.Name = "comboBoxControl1";
         comboBoxControl1.SelectionStart = 0;
         comboBoxControl1.Style = ComboBoxControlStyle.Flat;
         comboBoxControl1.TextAlignment = StringAlignment.Near;
         comboBoxControl1.LostFocus += new EventHandler( OnControlLostFocus );
         comboBoxControl1.GotFocus += new EventHandler( OnControlGotFocus );
         comboBoxControl1.DropDownHiding += new EventHandler( OnDropDownHiding );
         comboBoxControl1.MouseUp += new MouseEventHandler( pictureBox1_Click );
         comboBoxControl1.SelectedIndexChanged += new EventHandler( comboBoxControl1_SelectedIndexChanged );
         comboBoxControl1.MouseDown += new MouseEventHandler( FocusThenClick );
         //
         // defaultLabel
         //
         resources.ApplyResources( defaultLabel, "defaultLabel" );
         defaultLabel.Name = "defaultLabel";
         defaultLabel.WordWrap = true;
         defaultLabel.MouseDown += new MouseEventHandler( FocusThenClick );
         //
         // panel1
         //
         panel1.Controls.Add( comboBoxControl1 );
         resources.ApplyResources( panel1, "panel1" );
         panel1.Name = "panel1";
         //
         // pictureBox1
         //
         resources.ApplyResources( pictureBox1, "pictureBox1" );
         pictureBox1.Name = "pictureBox1";
         pictureBox1.TabStop = false;
         pictureBox1.Click += new EventHandler( pictureBox1_Click );
         pictureBox1.MouseDown += new MouseEventHandler( FocusThenClick );
         //
         // favoriteCheckBox
         //
         resources.ApplyResources( favoriteCheckBox, "favoriteCheckBox" );
         favoriteCheckBox.Color = null;
         favoriteCheckBox.ForeColor = SystemColors.ControlText;
         favoriteCheckBox.Name = "favoriteCheckBox";
         favoriteCheckBox.GotFocus += new EventHandler( OnControlGotFocus );
         favoriteCheckBox.CheckedChanged += new EventHandler( OnFavoriteCheckChanged );
         favoriteCheckBox.LostFocus += new EventHandler( OnControlLostFocus );
         //
         // acEditLabel
         //
         resources.ApplyResources( acEditLabel, "acEditLabel" );
         acEditLabel.AutoHideEmptyEdit = false;
         acEditLabel.BackColor = SystemColors.Control;
         acEditLabel.EditLabel = true;
         acEditLabel.EditOnDoubleClick = false;
         acEditLabel.EmptyLabel = "";
         acEditLabel.GrayPaint = true;
         acEditLabel.MaxLength = 32767;
         acEditLabel.Multiline = false;
         acEditLabel.Name = "acEditLabel";
         acEditLabel.SelectBeforeEdit = false;
         acEditLabel.TextAlign = ContentAlignment.MiddleLeft;
         acEditLabel.Click += new EventHandler( OnEditLabelClick );
         acEditLabel.LostFocus += new EventHandler( OnEditableLabelLostFocus );
         acEditLabel.GotFocus += new EventHandler( OnEditableLabelGotFocus );
         acEditLabel.FinishedEditing += new EventHandler( OnAcEditLabelFinishedEditing );
         //
         // mirroredPanel
         //
         resources.ApplyResources( mirroredPanel, "mirroredPanel" );
         mirroredPanel.Controls.Add( acEditLabel );
         mirroredPanel.Controls.Add( favoriteCheckBox );
         mirroredPanel.Controls.Add( pictureBox1 );
         mirroredPanel.Controls.Add( panel1 );
         mirroredPanel.Controls.Add( defaultLabel );
         mirroredPanel.Controls.Add( labelEditLabel );
         mirroredPanel.Controls.Add( valueEditLabel );
         mirroredPanel.Name = "mirroredPanel";
         mirroredPanel.MouseDown += new MouseEventHandler( FocusThenClick );
         //
         // ContactInformationListItem
         //
         resources.ApplyResources( this, "$this" );
         Controls.Add( mirroredPanel );
         Name = "ContactInformationListItem";
         panel1.ResumeLayout( false );
         ( (ISupportInitialize)pictureBox1 ).EndInit();
         mirroredPanel.ResumeLayout( false );
         ResumeLayout( false );
      }

      /// <summary>
      /// Builds panel2 and the contact drop-down in code, copying valueEditLabel's location and
      /// size so the drop-down sits exactly over the value editor. It therefore depends on
      /// InitializeComponent having run first. ResizeColumns keeps the two aligned afterwards.
      /// </summary>
      void InitializeImpossibleToPlaceComponent()
      {
         panel2 = new Panel();
         comboBoxControlValues = new ComboBoxControl();
         panel2.SuspendLayout();
         mirroredPanel.SuspendLayout();
         //
         // panel2
         //
         panel2.AccessibleDescription = null;
         panel2.AccessibleName = null;
         panel2.Anchor = AnchorStyles.Top | AnchorStyles.Left;
         panel2.AutoScroll = false;
         panel2.AutoScrollMargin = new Size( 0, 0 );
         panel2.AutoScrollMinSize = new Size( 0, 0 );
         panel2.BackgroundImage = null;
         panel2.Controls.Add( comboBoxControlValues );
         panel2.Dock = DockStyle.None;
         panel2.Enabled = true;
         panel2.Font = null;
         panel2.ImeMode = ImeMode.Inherit;
         panel2.Location = valueEditLabel.Location;
         panel2.Name = "panel2";
         panel2.RightToLeft = panel1.RightToLeft;
         panel2.Size = valueEditLabel.Size;
         panel2.TabIndex = 8;
         panel2.Text = string.Empty;
         panel2.Visible = true;
         //
         // comboBoxControlValues
         //
         comboBoxControlValues.AccessibleDescription = null;
         comboBoxControlValues.AccessibleName = null;
         comboBoxControlValues.Anchor = panel2.Anchor;
         comboBoxControlValues.AutoScroll = false;
         comboBoxControlValues.AutoScrollMargin = new Size( 0, 0 );
         comboBoxControlValues.AutoScrollMinSize = new Size( 0, 0 );
         comboBoxControlValues.BackgroundImage = null;
         comboBoxControlValues.DisplayMode = ComboBoxControlDisplayMode.Tall;
         comboBoxControlValues.Dock = DockStyle.Fill;
         comboBoxControlValues.DropDownStyle = ComboBoxStyle.DropDownList;
         comboBoxControlValues.RightToLeft = RightToLeft.No;
         comboBoxControlValues.FixedWidth = false;
         comboBoxControlValues.DropDownWidth = 106;
         comboBoxControlValues.Enabled = false;
         comboBoxControlValues.Font = null;
         comboBoxControlValues.ImeMode = ImeMode.Inherit;
         comboBoxControlValues.ItemStyle = ComboBoxItemBackgroundStyle.MultiColor;
         comboBoxControlValues.LastItem = string.Empty;
         comboBoxControlValues.Location = new Point( 0, 0 );
         comboBoxControlValues.MaxTextLength = 32767;
         comboBoxControlValues.Name = "comboBoxControlValues";
         comboBoxControlValues.SelectionStart = 0;
         comboBoxControlValues.Size = panel2.Size;
         comboBoxControlValues.Style = ComboBoxControlStyle.Flat;
         comboBoxControlValues.TabIndex = 4;
         comboBoxControlValues.TabStop = false;
         comboBoxControlValues.TextAlignment = StringAlignment.Near;
         // Starts hidden and disabled. Update shows it only when the row's provider has at least
         // one contact.
         comboBoxControlValues.Visible = false;
         comboBoxControlValues.GotFocus += new EventHandler( OnControlGotFocus );
         comboBoxControlValues.LostFocus += new EventHandler( OnControlLostFocus );
         comboBoxControlValues.MouseDown += new MouseEventHandler( FocusThenClick );
         comboBoxControlValues.SelectionChangeCommitted += new EventHandler( OnComboboxValuesSelectedIndexChanged );
         comboBoxControlValues.DropDownHiding += new EventHandler( OnDropDownHiding );

         // Added after the designer children, so it occupies the same spot as valueEditLabel. The
         // two are toggled so that only one of them shows.
         mirroredPanel.Controls.Add( panel2 );
         panel2.ResumeLayout( false );
         mirroredPanel.ResumeLayout( false );
      }

      #endregion

      /// <summary>
      /// Builds the four kind entries with localized names and the cached icons. Clearing the combo
      /// first lets a colour change rerun this method without duplicating items. If an icon key is
      /// missing, the dictionary indexer throws.
      /// </summary>
      void PopulateComboBox()
      {
         ArrayList items = new ArrayList();
         ResourceManager resourceManager = ResourceHelper.GetResourceManager();
         ContactInformationComboBoxItem item =
            new ContactInformationComboBoxItem( LocalizationHelper.LoadString( "phonenumber", resourceManager ), infoTypeIcons[ContactInfoType.Phone], ContactInfoType.Phone );
         items.Add( item );

         item = new ContactInformationComboBoxItem( LocalizationHelper.LoadString( "emailaddress", resourceManager ), infoTypeIcons[ContactInfoType.Email], ContactInfoType.Email );
         items.Add( item );

         item = new ContactInformationComboBoxItem( LocalizationHelper.LoadString( "msnlogin", resourceManager ), infoTypeIcons[ContactInfoType.Messenger], ContactInfoType.Messenger );
         items.Add( item );

         // Only the communicator entry is given an explicit presence provider, LCS.
         // comboBoxControl1_SelectedIndexChanged compares this provider together with the kind.
         item = new ContactInformationComboBoxItem( LocalizationHelper.LoadString( "communicatorlogin", resourceManager ), infoTypeIcons[ContactInfoType.Communicator], ContactInfoType.Communicator, PresenceProvider.LCS );
         items.Add( item );

         comboBoxControl1.Items.Clear();
         comboBoxControl1.Items.AddRange( items.ToArray() );
      }

      /// <summary>
      /// Loads the cache on the first call only. Later instances return at once and reuse the same
      /// Image objects.
      /// </summary>
      static void LoadIcons()
      {
         if( infoTypeIcons != null )
         {
            return;
         }

         infoTypeIcons = new Dictionary<ContactInfoType, Image>( 4 );

         infoTypeIcons.Add( ContactInfoType.Email, LoadIcon( "icon_contactinfo_mail.gif" ) );
         infoTypeIcons.Add( ContactInfoType.Messenger, LoadIcon( "icon_contactinfo_messenger.gif" ) );
         infoTypeIcons.Add( ContactInfoType.Phone, LoadIcon( "icon_contactinfo_phone.gif" ) );
         // The communicator icon is turned from grayscale into an alpha image so it can be
         // recoloured like the GIF icons.
         infoTypeIcons.Add( ContactInfoType.Communicator, Images.ConvertGrayscaleToAlphaImage( LoadIcon( "icon_contactinfo_communicator.png" ) ) );
      }

      /// <summary>
      /// Splits the space between the label editor and the account-code editor into two equal
      /// columns with 2-pixel gaps. For example, acEditLabel.Left = 300 and labelEditLabel.Left =
      /// 100 give rootWidth 198 and halfWidth 98. The label then gets width 98, and the value
      /// starts at 200 with width 98.
      /// </summary>
      void ResizeColumns()
      {
         int rootWidth = acEditLabel.Left - labelEditLabel.Left - 2;
         int halfWidth = ( rootWidth - 2 ) / 2;

         labelEditLabel.Width = halfWidth;

         valueEditLabel.Left = labelEditLabel.Right + 2;
         valueEditLabel.Width = halfWidth;

         // Guards against panel2 not existing yet. The designer layout can resize the row before
         // InitializeImpossibleToPlaceComponent runs.
         if( panel2 != null )
         {
            panel2.Left = valueEditLabel.Left;
            panel2.Width = valueEditLabel.Width;
         }
      }

      /// <summary>
      /// Reads an embedded resource from this assembly named "SyriFen.YA3.Resources." followed by
      /// the file name.
      /// </summary>
      static Image LoadIcon( string filename )
      {
         return Gfx.LoadImage( Assembly.GetAssembly( typeof( ContactInformationListItem ) ), "SyriFen.YA3.Resources." + filename );
      }

      /// <summary>
      /// Does a linear scan of the messenger service's contacts. It returns false for a null or
      /// empty list, and true at the first contact whose provider matches.
      /// </summary>
      bool AtLeastOneContactForPresenceProvider( PresenceProvider presenceProvider )
      {
         IPresenceContact[] contacts = msnMessengerService.GetContacts();
         if( contacts == null || contacts.Length == 0 )
         {
            return false;
         }

         foreach( IPresenceContact contact in contacts )
         {
            if( contact.PresenceProvider == presenceProvider )
            {
               return true;
            }
         }

         return false;
      }

      /// <summary>
      /// Refills the drop-down with only the contacts for the row's provider. Before that, it sets
      /// the combo text to the stored value, cut to valueEditLabel.MaxLength. That limit comes from
      /// earlier bindings, because Update sets the per-kind limit after calling this method.
      /// </summary>
      void PrepareValueComboBox()
      {
         comboBoxControlValues.Items.Clear();
         comboBoxControlValues.Text = data.Value.Substring( 0, Math.Min( data.Value.Length, valueEditLabel.MaxLength ) );

         IPresenceContact[] contacts = msnMessengerService.GetContacts();
         if( contacts != null )
         {
            ArrayList filteredContacts = new ArrayList();
            foreach( IPresenceContact contact in contacts )
            {
               if( contact.PresenceProvider == data.PresenceProvider )
               {
                  filteredContacts.Add( contact );
               }
            }

            // ArrayList.Sort relies on the contact objects' own IComparable ordering.
            filteredContacts.Sort();

            comboBoxControlValues.Items.AddRange( filteredContacts.ToArray() );

            // An empty value selects nothing. A value with no matching contact leaves only the
            // text set above.
            if( data.Value.Length > 0 )
            {
               IPresenceContact contact = msnMessengerService.GetContactByPresenceInfo( data.Value, data.PresenceProvider );
               if( contact != null )
               {
                  comboBoxControlValues.SelectedItem = contact;
               }
            }
         }
      }

      /// <summary>
      /// Blanks the row for a null binding. It clears the bound row, empties and disables every
      /// editor, hides panel2 (and with it the drop-down), removes the row from tab order and
      /// resets the unselected background.
      /// </summary>
      void MakeRowEmpty()
      {
         data                 = null;
         comboBoxControl1.Visible       = false;
         comboBoxControl1.Enabled       = false;
         defaultLabel.Visible           = false;

         pictureBox1.Image          = null;

         labelEditLabel.Visible     = false;
         labelEditLabel.Text        = string.Empty;
         labelEditLabel.Enabled     = false;

         valueEditLabel.Visible     = false;
         valueEditLabel.Text        = string.Empty;
         valueEditLabel.Enabled     = false;

         comboBoxControlValues.Enabled = false;
         comboBoxControlValues.Visible = false;
         panel2.Visible             = false;

         acEditLabel.Visible        = false;
         acEditLabel.Text           = string.Empty;
         acEditLabel.Enabled        = false;

         favoriteCheckBox.Enabled   = false;
         favoriteCheckBox.Visible   = false;

         TabStop = false;

         BackColor = AppColors.FlatControl.Basis.Color;
      }

      #region resource management

      /// <summary>
      /// Unsubscribing from the static AppColors.Changed event keeps that event from holding this
      /// control alive after disposal.
      /// </summary>
      protected override void Dispose( bool disposing )
      {
         if( disposing )
         {
            if( components != null )
            {
               components.Dispose();
            }

            AppColors.Changed -= OnStockPaintObjectsChanged;

            if( pictureBox1 != null )
            {
               pictureBox1.Image = null;
            }
         }

         base.Dispose( disposing );
      }

      #endregion

      #region overrides

      /// <summary>
      /// The background is picked on every paint from the row's IsSelected flag, and copied to the
      /// editors so they blend with the row.
      /// </summary>
      protected override void OnPaint( PaintEventArgs e )
      {
         BackColor = ( data != null && data.IsSelected ) ? AppColors.FlatArea.Basis.Color : AppColors.FlatControl.Basis.Color;
         comboBoxControl1.BackColor = BackColor;
         labelEditLabel.BackColor = BackColor;
         valueEditLabel.BackColor = BackColor;
         acEditLabel.BackColor = BackColor;
         comboBoxControlValues.BackColor = BackColor;

         base.OnPaint( e );
      }

      /// <summary>
      /// Drawing to Width - 1 and Height - 1 keeps the dotted rectangle inside the client area,
      /// because DrawRectangle covers one extra pixel in each direction.
      /// </summary>
      public override void PaintFocus( PaintEventArgs e )
      {
         if( rowData != null && data.IsFocused )
         {
            e.Graphics.DrawRectangle( AppColors.FlatControl.Focus.DottedPen, 0, 0, Width - 1, Height - 1 );
         }
      }
      /// <summary>
      /// A row without data acts as an empty filler. Clicking it discards any open edits instead of
      /// raising Click.
      /// </summary>
      protected override void OnClick( EventArgs e )
      {
         if( data != null )
         {
            base.OnClick( e );
         }
         else
         {
            CancelEditing();
         }
      }

      /// <summary>
      /// Reapplies background colours. It recolours the shared icons with the current surface text
      /// colour, then rebuilds the kind combo and the row's icon so both pick up the new images.
      /// This also runs once from the constructor.
      /// </summary>
      [System.Runtime.Remoting.Messaging.OneWay]
      protected override void OnStockPaintObjectsChanged()
      {
         base.OnStockPaintObjectsChanged();

         comboBoxControl1.BackColor = BackColor;

         comboBoxControl1.BackColor = BackColor;
         labelEditLabel.BackColor = BackColor;
         valueEditLabel.BackColor = BackColor;
         acEditLabel.BackColor = BackColor;

         // The dictionary is static, so each instance's handler rewrites the same four entries in
         // turn.
         infoTypeIcons[ContactInfoType.Phone] = AppColors.FlatControl.ReplaceColor( infoTypeIcons[ContactInfoType.Phone], AppColors.Surface.Text.Color );
         infoTypeIcons[ContactInfoType.Email] = AppColors.FlatControl.ReplaceColor( infoTypeIcons[ContactInfoType.Email], AppColors.Surface.Text.Color );
         infoTypeIcons[ContactInfoType.Messenger] = AppColors.FlatControl.ReplaceColor( infoTypeIcons[ContactInfoType.Messenger], AppColors.Surface.Text.Color );
         infoTypeIcons[ContactInfoType.Communicator] = AppColors.FlatControl.ReplaceColor( infoTypeIcons[ContactInfoType.Communicator], AppColors.Surface.Text.Color );

         PopulateComboBox();
         SetPictureBoxColor();
      }

      protected override void OnResize( EventArgs e )
      {
         base.OnResize( e );
         ResizeColumns();
      }

      /// <summary>
      /// Right-aligns the value and account-code text when the layout is right-to-left, and
      /// left-aligns it otherwise.
      /// </summary>
      protected override void OnRightToLeftChanged( EventArgs e )
      {
         if( RightToLeft == RightToLeft.Yes )
         {
            valueEditLabel.TextAlign = ContentAlignment.MiddleRight;
            acEditLabel.TextAlign = ContentAlignment.MiddleRight;
         }
         else
         {
            valueEditLabel.TextAlign = ContentAlignment.MiddleLeft;
            acEditLabel.TextAlign = ContentAlignment.MiddleLeft;
         }

         base.OnRightToLeftChanged( e );
      }

      /// <summary>
      /// Commits any editor still in edit mode, then copies the trimmed texts into the bound row.
      /// Update calls this too, so binding a row trims its stored fields.
      /// </summary>
      public void FinishEditing()
      {
         // The account-code editor hides when empty only if the value or label already has text.
         acEditLabel.AutoHideEmptyEdit = valueEditLabel.Text.Length != 0 || labelEditLabel.Text.Length != 0;

         if( valueEditLabel.IsInEditMode)
         {
            valueEditLabel.FinishEditing();
         }
         if( labelEditLabel.IsInEditMode )
         {
            labelEditLabel.FinishEditing();
         }
         if( acEditLabel.IsInEditMode )
         {
            acEditLabel.FinishEditing();
         }
         if(data != null)
         {
            // The value editor is disabled while the contact drop-down is used. Skipping it then
            // keeps the contact picked in the drop-down from being overwritten.
            if( valueEditLabel.Enabled )
            {
               data.Value = valueEditLabel.Text.Trim();
            }
            data.Label = labelEditLabel.Text.Trim();
            data.AccountCode     = acEditLabel.Text.Trim();
         }

      }

      /// <summary>
      /// Discards edits in progress in all three editors without writing anything into the bound
      /// row.
      /// </summary>
      public void CancelEditing()
      {
         labelEditLabel.CancelEdit();
         valueEditLabel.CancelEdit();
         acEditLabel.CancelEdit();
      }

      public void SubscribeToMessengerWarning(ContactInformationWindow.MessengerListItemWarning eventHandler)
      {
         MessengerWarning += eventHandler;
      }

      /// <summary>
      /// Moves backwards through the row: favourite, then account code (if editable), or the
      /// contact drop-down, or the value editor; then label; then kind. It returns false when focus
      /// is elsewhere, so the base class handles the key.
      /// </summary>
      bool ProcessShiftTabPress()
      {
         if( labelEditLabel.ContainsFocus )
         {
            comboBoxControl1.Focus();
         }
         else if( valueEditLabel.ContainsFocus || comboBoxControlValues.ContainsFocus )
         {
            labelEditLabel.Edit();
         }
         else if( acEditLabel.ContainsFocus )
         {
            valueEditLabel.Edit();
         }
         else if( favoriteCheckBox.Focused )
         {
            if( acEditLabel.Editable )
            {
               acEditLabel.Edit();
            }
            else if( comboBoxControlValues.Visible )
            {
               comboBoxControlValues.Focus();
            }
            else
            {
               valueEditLabel.Edit();
            }
         }
         else
         {
            return false;
         }

         return true;
      }

      /// <summary>
      /// Moves forward: kind, label, value or contact drop-down, account code (if editable), then
      /// favourite. It returns false when focus is on none of these, leaving the key to normal
      /// processing.
      /// </summary>
      bool ProcessTabPress()
      {
         if( comboBoxControl1.ContainsFocus )
         {
            labelEditLabel.Edit();
         }
         else if( acEditLabel.ContainsFocus || comboBoxControlValues.ContainsFocus )
         {
            favoriteCheckBox.Focus();
         }
         else if( valueEditLabel.ContainsFocus )
         {
            if( acEditLabel.Editable )
            {
               acEditLabel.Edit();
            }
            else
            {
               favoriteCheckBox.Focus();
            }
         }
         else if( labelEditLabel.ContainsFocus )
         {
            if( comboBoxControlValues.Visible )
            {
               comboBoxControlValues.Focus();
            }
            else
            {
               valueEditLabel.Edit();
            }
         }
         else
         {
            return false;
         }

         return true;
      }

      #endregion

      #region methods

      /// <summary>
      /// Custom Tab handling applies only to rows whose kind can change. Fixed-kind rows fall
      /// through to the base handling, matching the TabStop values Update sets.
      /// </summary>
      protected override bool ProcessCmdKey( ref Message msg, Keys keyData )
      {
         if( data != null && !data.Semantics.IsTypeFixed )
         {
            if( keyData == ( Keys.Shift | Keys.Tab ) )
            {
               if( ProcessShiftTabPress() )
               {
                  // Indicate that the message has been processed
                  return true;
               }
            }
            else if( keyData == Keys.Tab )
            {
               if( ProcessTabPress() )
               {
                  // Indicate that the message has been processed
                  return true;
               }
            }
         }

         return base.ProcessCmdKey( ref msg, keyData );
      }

      /// <summary>
      /// Binds a row. A different row object resets firstRun so the contact drop-down is refilled.
      /// A null row first writes the untrimmed editor texts back into the previous row and then
      /// blanks the control. base.Update runs last in both of those paths.
      /// </summary>
      public override void Update( IRowData row )
      {
         if( row != null )
         {
            ContactInformationListData contactInformationRow = row as ContactInformationListData;
            if( !ReferenceEquals( data, contactInformationRow ) )
            {
               firstRun = true;
            }
            data              = contactInformationRow;
            labelEditLabel.Enabled     = true;
            valueEditLabel.Enabled     = true;
            acEditLabel.Enabled        = true;

            // A row of another type leaves data null with the editors enabled, and returns before
            // base.Update.
            if( contactInformationRow == null )
            {
               return;
            }

            labelEditLabel.EditLabel   = !contactInformationRow.Semantics.IsLabelFixed;
            labelEditLabel.Visible     = true;
            labelEditLabel.Text        = contactInformationRow.Label;

            bool usesValueComboBox = false;
            if(contactInformationRow.Type == ContactInfoType.Messenger ||
               contactInformationRow.Type == ContactInfoType.Communicator)
            {
               // The drop-down is used only when the service knows at least one contact for this
               // provider. Otherwise a messenger value is edited as free text.
               if( AtLeastOneContactForPresenceProvider( contactInformationRow.PresenceProvider ) )
               {
                  valueEditLabel.Enabled = valueEditLabel.Visible = false;
                  if(firstRun == true)
                  {
                     PrepareValueComboBox();
                     firstRun = false;
                  }
                  panel2.Visible = true;
                  comboBoxControlValues.Visible       = true;
                  // Matches the drop-down list's width to the value column that ResizeColumns
                  // computed.
                  comboBoxControlValues.DropDownWidth = valueEditLabel.Width;
                  comboBoxControlValues.Enabled         = !contactInformationRow.Semantics.IsValueFixed;
                  usesValueComboBox = true;
               }
            }

            // In this path the drop-down is set visible but stays off screen, because its parent
            // panel2 is hidden.
            if( !usesValueComboBox )
            {
               comboBoxControlValues.Visible = true;
               comboBoxControlValues.Enabled   = !contactInformationRow.Semantics.IsValueFixed;
               panel2.Visible   = false;
               valueEditLabel.Visible = true;
               valueEditLabel.Enabled = labelEditLabel.Enabled;
               valueEditLabel.EditLabel  = !contactInformationRow.Semantics.IsValueFixed;

               valueEditLabel.Text = contactInformationRow.Value.Substring( 0, Math.Min( contactInformationRow.Value.Length, valueEditLabel.MaxLength ) );
            }

            acEditLabel.Text           = contactInformationRow.AccountCode;
            // An account code is editable only for phone entries whose value is editable.
            acEditLabel.EditLabel      = ( contactInformationRow.Type == ContactInfoType.Phone && valueEditLabel.EditLabel );
            acEditLabel.Visible        = true;

            comboBoxControl1.Visible         = true;
            favoriteCheckBox.Enabled   = true;
            favoriteCheckBox.Visible   = true;
            favoriteCheckBox.Checked   = contactInformationRow.IsFavorite;

            defaultLabel.Visible             = true;
            if( contactInformationRow.IsDefault == true )
            {
               ResourceManager ris = new ResourceManager( typeof( ContactInformationListItem ) );
               defaultLabel.Text             = ris.GetString( "defaultLabel.Text" );
            }
            else
            {
               defaultLabel.Text             = string.Empty;
            }

            // The maximum length is set by kind: phone 60, e-mail 255, messenger and communicator 127.
            if( contactInformationRow.Type == ContactInfoType.Phone )
            {
               valueEditLabel.MaxLength = 60;
            }
            if(contactInformationRow.Type == ContactInfoType.Email)
            {
               valueEditLabel.MaxLength = 255;
            }

            if(contactInformationRow.Type == ContactInfoType.Messenger ||
               contactInformationRow.Type == ContactInfoType.Communicator)
            {
               valueEditLabel.MaxLength = 127;
               // SIP entries cannot be marked as favourites.
               if(contactInformationRow.PresenceProvider == PresenceProvider.SIP)
               {
                  favoriteCheckBox.Enabled = false;
               }
            }

            // Cuts the stored value to the limit for the kind. For example, a 70-character phone
            // value shows its first 60 characters. That cut text is what FinishEditing then writes
            // back.
            valueEditLabel.Text = contactInformationRow.Value.Substring( 0, Math.Min( contactInformationRow.Value.Length, valueEditLabel.MaxLength ) );

            FinishEditing();
            SetPictureBoxColor();

            // A fixed kind locks the kind combo and takes the editors out of tab order.
            comboBoxControl1.Enabled = !contactInformationRow.Semantics.IsTypeFixed;

            valueEditLabel.TabStop = !contactInformationRow.Semantics.IsTypeFixed;
            labelEditLabel.TabStop = !contactInformationRow.Semantics.IsTypeFixed;
            acEditLabel.TabStop    = !contactInformationRow.Semantics.IsTypeFixed;

            TabStop = true;
         }
         else
         {
            if( data != null )
            {
               data.Label = labelEditLabel.Text;
               if( valueEditLabel.Enabled )
               {
                  data.Value = valueEditLabel.Text;
               }
               data.AccountCode = acEditLabel.Text;
            }
            MakeRowEmpty();
         }

         base.Update( row );
      }

      /// <summary>
      /// Recolours the cached icon for the row's kind, grey for fixed kinds and normal text colour
      /// otherwise. Without data, or with an unknown kind, it leaves the current image in place.
      /// </summary>
      void SetPictureBoxColor()
      {
         if(data != null && infoTypeIcons.ContainsKey( data.Type ))
         {
            Color color = ( data.Semantics.IsTypeFixed )
               ? AppColors.FlatControl.DisabledText.Color
               : AppColors.FlatControl.Text.Color;
            pictureBox1.Image = AppColors.FlatControl.ReplaceColor( infoTypeIcons[data.Type], color );
         }
      }

      /// <summary>
      /// Repaints the whole form after a drop-down closes, so the area it covered is redrawn. The
      /// close is noticed at the combo's next message, which can come once the row has left its
      /// form (the list dropping the row, the window closing); there is nothing to repaint then.
      /// </summary>
      void OnDropDownHiding( object sender, EventArgs e )
      {
         Form form = ParentForm;
         if( form != null )
            form.Refresh();
      }

      /// <summary>
      /// Commits the edit when focus leaves an editable field of a bound row.
      /// </summary>
      void OnEditableLabelLostFocus( object sender, EventArgs e )
      {
         EditLabelControl control = sender as EditLabelControl;

         if( control != null && data != null )
         {
            if( control.Editable )
            {
               control.FinishEditing();
            }
         }
      }

      /// <summary>
      /// Focusing an editable field marks the row selected, raises the row click, repaints and
      /// starts editing. Non-editable fields and empty rows are ignored.
      /// </summary>
      void OnEditableLabelGotFocus( object sender, EventArgs e )
      {
         EditLabelControl control = sender as EditLabelControl;

         if( control != null && data != null )
         {
            if( control.Editable )
            {
               data.IsSelected   = ContainsFocus;
               OnClick( EventArgs.Empty );
               control.Selected = true;

               // repaint so the updated value shows
               base.Invalidate( true );

               if( control.Editable )
               {
                  control.Edit();
               }
            }
         }
      }

      /// <summary>
      /// ContainsFocus stays true while focus moves between this row's children. The flag clears
      /// only when focus leaves the row.
      /// </summary>
      void OnControlLostFocus( object sender, EventArgs e )
      {
         if( data != null )
         {
            data.IsFocused = ContainsFocus;
         }

         base.Invalidate( true );
      }

      /// <summary>
      /// Attached to the row itself and to the combos and check box. Any of them gaining focus
      /// selects and focuses the row and raises its click.
      /// </summary>
      void OnControlGotFocus( object sender, EventArgs e )
      {
         if( data != null )
         {
            data.IsSelected      = ContainsFocus;
            data.IsFocused       = ContainsFocus;
         }

         base.Invalidate( true );
         OnClick( EventArgs.Empty );
      }

      /// <summary>
      /// Calls Update on the row again after the flag changes, which reapplies every control's
      /// state and commits open edits before DataChanged is raised.
      /// </summary>
      void OnFavoriteCheckChanged( object sender, EventArgs e )
      {
         if( data != null )
         {
            data.IsFavorite = favoriteCheckBox.Checked;
            Update( data );

            if( DataChanged != null )
            {
               DataChanged( this, EventArgs.Empty );
            }
         }
      }

      /// <summary>
      /// Also handles MouseUp on the kind combo. It toggles the list open or closed only when the
      /// kind may be changed.
      /// </summary>
      void pictureBox1_Click( object sender, EventArgs e )
      {
         if( comboBoxControl1.Enabled )
            comboBoxControl1.DroppedDown = !comboBoxControl1.DroppedDown;
      }

      /// <summary>
      /// A click on a read-only field sends focus to the favourite box. A click on an editable
      /// field counts as a row click only when it is not editing or is empty.
      /// </summary>
      void OnEditLabelClick( object sender, EventArgs e )
      {
         EditLabelControl control = sender as EditLabelControl;
         if( control != null )
         {
            if( !control.Editable )
            {
               favoriteCheckBox.Focus();
            }
            else if( !control.IsInEditMode || control.Text.Length == 0 )
            {
               OnClick( e );
            }
         }
         else
         {

            OnClick( e );
         }

         base.Invalidate( true );
      }

      /// <summary>
      /// Stores the trimmed account code and raises no DataChanged.
      /// </summary>
      void OnAcEditLabelFinishedEditing( object sender, EventArgs e )
      {
         if( data != null )
         {
            data.AccountCode = acEditLabel.Text.Trim();
         }
      }

      /// <summary>
      /// DoEvents lets queued window messages run before the label is read, so other handlers of
      /// this control may run in between.
      /// </summary>
      void OnLabelEditLabelFinishedEditing( object sender, EventArgs e )
      {
         if( data != null )
         {
            System.Windows.Forms.Application.DoEvents();
            data.Label = labelEditLabel.Text.Trim();

            if( DataChanged != null )
            {
               DataChanged( this, EventArgs.Empty );
            }
         }
      }

      /// <summary>
      /// Mirrors the label handler for the value: it pumps messages, stores the trimmed text and
      /// raises DataChanged.
      /// </summary>
      void OnValueEditLabelFinishedEditing(object sender, EventArgs e)
      {
         if(data != null)
         {
            System.Windows.Forms.Application.DoEvents();
            data.Value = valueEditLabel.Text.Trim();

            if(DataChanged != null)
            {
               DataChanged(this,EventArgs.Empty);
            }
         }
      }

      /// <summary>
      /// Stores the chosen contact's login name as the value. Picking the value already stored does
      /// nothing.
      /// </summary>
      void OnComboboxValuesSelectedIndexChanged( object sender, EventArgs e )
      {
         ComboBoxControl control = sender as ComboBoxControl;
         if( control == null || control.SelectedItem == null )
         {
            return;
         }
         nhC.IPresenceContact contact = control.SelectedItem as nhC.IPresenceContact;

         if( data != null )
         {
            if( data.Value == contact.LoginName )
            {
               return;
            }

            // A name over 127 characters (the messenger limit set in Update) triggers a warning
            // but is still stored.
            if( contact.LoginName.Length > 127 )
            {
               MessengerWarning("warninglowercase", "warninguppercase", "longvalue");
            }

            // Grab the selected item
            data.Value = contact.LoginName;

            if( DataChanged != null )
            {
               DataChanged( this, EventArgs.Empty );
            }
         }
      }

      /// <summary>
      /// Changes the entry's kind. Choosing the kind and provider the row already has does nothing.
      /// Otherwise the row loses its default status, and the row is bound again with firstRun set,
      /// so the contact drop-down is rebuilt for the new provider.
      /// </summary>
      void comboBoxControl1_SelectedIndexChanged( object sender, EventArgs e )
      {
         ComboBoxControl control = sender as ComboBoxControl;
         if( control == null || control.SelectedItem == null )
         {
            return;
         }

         // grab selected item
         ContactInformationComboBoxItem item = control.SelectedItem as ContactInformationComboBoxItem;
         if( item == null )
         {
            return;
         }

         if( data != null )
         {
            if( data.Type == item.Type && data.PresenceProvider == item.PresenceProvider )
            {
               return;
            }

            // Grab the selected item
            data.Type                  = item.Type;
            data.PresenceProvider      = item.PresenceProvider;
            data.IsDefault             = false;

            // Update the rest of the fields
            firstRun = true;
            Update( data );

            // For a messenger kind with a value, a warning is raised when the service has no
            // contact for that value. Its message key, the value and the localized service name
            // are joined by "%%".
            if( data.Type == ContactInfoType.Messenger || data.Type == ContactInfoType.Communicator )
            {
               if( data.Value.Length != 0 )
               {
                  ResourceManager rm = ResourceHelper.GetResourceManager();
                  string presenceName = string.Empty;
                  switch( data.Type )
                  {
                     case ContactInfoType.Messenger:
                        presenceName = LocalizationHelper.LoadString("msn",rm);
                        break;

                     case ContactInfoType.Communicator:
                        presenceName = LocalizationHelper.LoadString( "officecommunicator", rm );
                        break;
                  }
                  nhC.IPresenceContact contact = msnMessengerService.GetContactByPresenceInfo( data.Value, data.PresenceProvider );
                  if( contact == null )
                  {
                     MessengerWarning( "warninglowercase", "warninguppercase", "contact_not_found%%" + data.Value + "%%" + presenceName );
                  }
               }
            }

            // OK, data changed, so make sure we save it.
            if( DataChanged != null )
            {
               DataChanged( this, EventArgs.Empty );
            }
         }

         // update the icon
         SetPictureBoxColor();
      }

      /// <summary>
      /// Wired to MouseDown on the row's panels, labels and combos, so a press anywhere focuses and
      /// selects the row before the child reacts.
      /// </summary>
      void FocusThenClick( object sender, EventArgs e )
      {
         Focus();
         OnClick( e );
         // this "mop up" operation routes form focus changes back around to the selected control,
         // which helps show a more full color to the control.
         Parent.Refresh();
      }

      #endregion

      #region properties

      /// <summary>
      /// A typed view of rowData. It reads as null when rowData holds another type, and setting it
      /// replaces rowData directly.
      /// </summary>
      ContactInformationListData data
      {
         get
         {
            return rowData as ContactInformationListData;
         }
         set
         {
            rowData = value;
         }
      }

      #endregion
   }
}
