/*
 * Keeps the application's colour scheme and surface style in one shared instance that boots as a
 * service. A static table maps each ColorScheme member to five colours. The chosen scheme is held
 * as a string name and parsed back to the enum whenever colours are applied. On Initialize the
 * service registers itself and restores scheme and surface style from the store service, falling
 * back to the first enum name if the stored scheme is unknown. It then pushes the colours into
 * AppColors. Changing Scheme reapplies, saves and raises Change; Shutdown unregisters and saves
 * both values, while static helpers list scheme names and turn a name into a swatch bitmap or a
 * localized label.
 */
using System;
using System.Collections.Generic;

using SyriFen.Application;
using SyriFen.BootStrapper;

namespace SyriFen.Controls.Services
{
    /// <summary>
    /// Registered as a service bootable that depends on the store service, so the stored scheme and
    /// surface style can be read during Initialize.
    /// </summary>
    [Prerequisite("SyriFen.Framework.StoreService")]
    [Bootable(BootableType.Service)]
    public class AppearanceService : Framework.StandardService, IBootable
    {
        /// <summary>
        /// Created lazily by Instance; the constructor is private, so this is the only instance the
        /// class hands out.
        /// </summary>
        private static AppearanceService m_instance = null;
        /// <summary>
        /// The scheme is kept as the enum member's name, e.g. "SteelBlue", not as the enum value;
        /// it stays null until Initialize runs.
        /// </summary>
        private string m_colorScheme = null;

        /// <summary>
        /// Declaration order matters: EnumerateColorSchemes returns names in this order, and its
        /// first entry, SteelBlue, is the default scheme. A new member needs an entry in
        /// colorSchemeColors, or applying it throws KeyNotFoundException, and a case in
        /// ColorSchemeToDisplayName, or it falls to the default branch.
        /// </summary>
        private enum ColorScheme
        {
            SteelBlue, Papaya, Sand, Olive, Glacier,
            Mauve, Grey, Orange, MidnightGlacier, Reverso,
            Museum, Succulent, Octopus, NightCourtyard,
            Lionfish, Chemistry, Pond, Sells, Treadles,
            Uncouple, Animus, LightBlue, MidnightSnowball, 
            Teal, Tan
        }

        /// <summary>
        /// Five colours per scheme; ApplyColorScheme copies each into one AppColors basis, and
        /// ColorSchemeToImage paints three of them into a swatch.
        /// </summary>
        private class ColorSchemeColors
        {
            public readonly System.Drawing.Color SurfaceColor;
            public readonly System.Drawing.Color LightColor;
            public readonly System.Drawing.Color DarkColor;
            public readonly System.Drawing.Color SideBarColor;
            public readonly System.Drawing.Color DialPadColor;

            public ColorSchemeColors(System.Drawing.Color surfaceColor, System.Drawing.Color lightColor, System.Drawing.Color darkColor, System.Drawing.Color sideBarColor, System.Drawing.Color dialPadColor)
            {
                this.SurfaceColor = surfaceColor;
                this.LightColor = lightColor;
                this.DarkColor = darkColor;
                this.SideBarColor = sideBarColor;
                this.DialPadColor = dialPadColor;
            }

            /// <summary>
            /// Four-colour form for schemes whose dial pad matches the surface: DialPadColor is set
            /// to surfaceColor.
            /// </summary>
            public ColorSchemeColors(System.Drawing.Color surfaceColor, System.Drawing.Color lightColor, System.Drawing.Color darkColor, System.Drawing.Color sideBarColor)
            {
                this.SurfaceColor = surfaceColor;
                this.LightColor = lightColor;
                this.DarkColor = darkColor;
                this.SideBarColor = sideBarColor;
                this.DialPadColor = surfaceColor;
            }
        }

        /// <summary>
        /// Silver schemes share a fixed grey surface, sidebar and dial pad; only the light and dark
        /// control colours differ per scheme.
        /// </summary>
        private class SilverColorSchemeColors : ColorSchemeColors
        {
            public SilverColorSchemeColors(System.Drawing.Color lightColor, System.Drawing.Color darkColor) :
                base(System.Drawing.Color.FromArgb(222, 222, 222), lightColor, darkColor,
                System.Drawing.Color.FromArgb(110, 111, 112),System.Drawing.Color.FromArgb(80, 82, 83))
            {
            }
        }

        /// <summary>
        /// Dark schemes use the one grey (40,40,40) for surface, sidebar and dial pad; the dark
        /// colour is the control colour with its luminance lowered by 5 through
        /// Luminance.AddLuminance.
        /// </summary>
        private class BlackColorSchemeColors : ColorSchemeColors
        {
            public BlackColorSchemeColors(System.Drawing.Color controlColor) :
                base(
                    System.Drawing.Color.FromArgb(40, 40, 40),
                    controlColor, SyriFen.Library.Luminance.AddLuminance(controlColor, -5),
                    System.Drawing.Color.FromArgb(40, 40, 40),
                    System.Drawing.Color.FromArgb(40, 40, 40))
            {
            }
        }

        /// <summary>
        /// Filled once by the static constructor and only read afterwards; keyed by the private
        /// enum, so callers parse the name first. Each of the 25 enum members has an entry.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<ColorScheme, ColorSchemeColors> colorSchemeColors = new System.Collections.Generic.Dictionary<ColorScheme,ColorSchemeColors>();
       

        /// <summary>
        /// Adding the same key twice here would throw ArgumentException inside the type
        /// initializer, and every later use of the class would then fail.
        /// </summary>
        static AppearanceService()
        {
            colorSchemeColors.Add(ColorScheme.Papaya, new SilverColorSchemeColors(
                System.Drawing.Color.FromArgb(248, 175, 135), System.Drawing.Color.FromArgb(248, 161, 114)));

            colorSchemeColors.Add(ColorScheme.SteelBlue, new SilverColorSchemeColors(
                System.Drawing.Color.FromArgb(232, 235, 240), System.Drawing.Color.FromArgb(205, 219, 239)));
            
            colorSchemeColors.Add(ColorScheme.Olive, new SilverColorSchemeColors(
                System.Drawing.Color.FromArgb(218, 231, 187), System.Drawing.Color.FromArgb(191, 207, 156)));
            
            colorSchemeColors.Add(ColorScheme.Glacier, new SilverColorSchemeColors(
                System.Drawing.Color.FromArgb(228, 242, 240), System.Drawing.Color.FromArgb(199, 222, 219)));

            colorSchemeColors.Add(ColorScheme.Grey, new SilverColorSchemeColors(
                System.Drawing.Color.FromArgb(250, 250, 250), System.Drawing.Color.FromArgb(230, 230, 230)));
            
            colorSchemeColors.Add(ColorScheme.Mauve, new SilverColorSchemeColors(
                System.Drawing.Color.FromArgb(241, 223, 245), System.Drawing.Color.FromArgb(220, 190, 230)));
            
            colorSchemeColors.Add(ColorScheme.Orange, new SilverColorSchemeColors(
               System.Drawing.Color.FromArgb(255, 235, 189), System.Drawing.Color.FromArgb(247, 195, 107)));
            
            colorSchemeColors.Add(ColorScheme.Sand, new SilverColorSchemeColors(
                System.Drawing.Color.FromArgb(237, 232, 204), System.Drawing.Color.FromArgb(220, 208, 176)));
            
            // These two differ only in the control colour passed; everything else comes from
            // BlackColorSchemeColors.
            colorSchemeColors.Add(ColorScheme.MidnightGlacier, new BlackColorSchemeColors(System.Drawing.Color.FromArgb(228, 242, 240)));
            colorSchemeColors.Add(ColorScheme.MidnightSnowball, new BlackColorSchemeColors(System.Drawing.Color.FromArgb(250, 250, 250)));
            
            // Reverso inverts the usual pattern: light surface and sidebar with dark control
            // colours, the dark one derived from (40,40,40) by luminance -10.
            colorSchemeColors.Add(ColorScheme.Reverso, new ColorSchemeColors(
                System.Drawing.Color.FromArgb(245, 245, 245), System.Drawing.Color.FromArgb(40, 40, 40),
                SyriFen.Library.Luminance.AddLuminance(System.Drawing.Color.FromArgb(40, 40, 40), -10),
                System.Drawing.Color.FromArgb(245, 245, 245)));

            colorSchemeColors.Add(ColorScheme.Teal, new ColorSchemeColors(
                System.Drawing.Color.FromArgb(157, 209, 210), System.Drawing.Color.FromArgb(250, 255, 255),
                System.Drawing.Color.FromArgb(235, 250, 250),
                System.Drawing.Color.FromArgb(157, 209, 210)));

            // Here the light colour is derived from the dark one by luminance +10, the reverse
            // direction of the other derived entries.
            colorSchemeColors.Add(ColorScheme.Tan, new ColorSchemeColors(
                System.Drawing.Color.FromArgb(165, 123, 97),
                SyriFen.Library.Luminance.AddLuminance(System.Drawing.Color.FromArgb(245, 236, 197), 10),
                System.Drawing.Color.FromArgb(245, 236, 197),
                System.Drawing.Color.FromArgb(165, 123, 97)));

            // Colours given as HTML hex strings are parsed by ColorTranslator.FromHtml when the
            // table is built, not on each lookup.
            colorSchemeColors.Add(ColorScheme.Museum, new ColorSchemeColors(
                System.Drawing.ColorTranslator.FromHtml("#3C463A"), 
                System.Drawing.ColorTranslator.FromHtml("#ECF0F0"),
                System.Drawing.ColorTranslator.FromHtml("#D0D8DC"),
                System.Drawing.ColorTranslator.FromHtml("#1C2621")));

            colorSchemeColors.Add(ColorScheme.Succulent, new ColorSchemeColors(
                System.Drawing.ColorTranslator.FromHtml("#39313C"), 
                System.Drawing.ColorTranslator.FromHtml("#E3EAEB"),
                SyriFen.Library.Luminance.AddLuminance(System.Drawing.ColorTranslator.FromHtml("#E3EAEB"), -7),
                System.Drawing.ColorTranslator.FromHtml("#39313C")));

            colorSchemeColors.Add(ColorScheme.Octopus, new ColorSchemeColors(
                System.Drawing.ColorTranslator.FromHtml("#606B34"),
                System.Drawing.Color.FromArgb(246, 245, 200),
                SyriFen.Library.Luminance.AddLuminance(System.Drawing.Color.FromArgb(246, 245, 200), -5),
                System.Drawing.ColorTranslator.FromHtml("#606B34")));

            colorSchemeColors.Add(ColorScheme.NightCourtyard, new ColorSchemeColors(
                System.Drawing.ColorTranslator.FromHtml("#0E1527"),
                System.Drawing.ColorTranslator.FromHtml("#FCF9DB"),
                SyriFen.Library.Luminance.AddLuminance(System.Drawing.ColorTranslator.FromHtml("#FCF9DB"), -7),
                System.Drawing.ColorTranslator.FromHtml("#0E1527")));

            colorSchemeColors.Add(ColorScheme.Lionfish, new ColorSchemeColors(
                System.Drawing.ColorTranslator.FromHtml("#094359"),
                System.Drawing.ColorTranslator.FromHtml("#E3EAEB"),
                SyriFen.Library.Luminance.AddLuminance(System.Drawing.ColorTranslator.FromHtml("#E3EAEB"), -7),
                System.Drawing.ColorTranslator.FromHtml("#094359")));

            colorSchemeColors.Add(ColorScheme.Chemistry, new ColorSchemeColors(
                System.Drawing.ColorTranslator.FromHtml("#51461E"),
                System.Drawing.ColorTranslator.FromHtml("#C3BE8F"),
                System.Drawing.ColorTranslator.FromHtml("#E4E2B9"),
                System.Drawing.ColorTranslator.FromHtml("#35250B")));

            colorSchemeColors.Add(ColorScheme.Pond, new ColorSchemeColors(
                System.Drawing.ColorTranslator.FromHtml("#4C5040"),
                System.Drawing.ColorTranslator.FromHtml("#D3D2D6"),
                System.Drawing.ColorTranslator.FromHtml("#B6B7BD"),
                System.Drawing.ColorTranslator.FromHtml("#4C5040")));

            colorSchemeColors.Add(ColorScheme.Sells, new ColorSchemeColors(
                System.Drawing.Color.FromArgb(40, 40, 40), System.Drawing.Color.FromArgb(244, 238, 159), System.Drawing.Color.FromArgb(229, 224, 146),
                System.Drawing.Color.FromArgb(40, 40, 40)));            
            
            colorSchemeColors.Add(ColorScheme.Treadles, new ColorSchemeColors(
                System.Drawing.Color.FromArgb(40, 40, 40), System.Drawing.Color.FromArgb(228, 241, 179), System.Drawing.Color.FromArgb(214, 227, 165),
                System.Drawing.Color.FromArgb(40, 40, 40)));

            colorSchemeColors.Add(ColorScheme.Uncouple, new ColorSchemeColors(
                System.Drawing.Color.FromArgb(54, 33, 20), System.Drawing.Color.FromArgb(255, 227, 165), System.Drawing.Color.FromArgb(232, 205, 144),
                System.Drawing.Color.FromArgb(54, 33, 20)));

            colorSchemeColors.Add(ColorScheme.Animus, new ColorSchemeColors(
                System.Drawing.Color.FromArgb(40, 40, 40), System.Drawing.Color.FromArgb(100, 0, 0), System.Drawing.Color.FromArgb(86, 0, 00),
                System.Drawing.Color.FromArgb(40, 40, 40)));
            
            colorSchemeColors.Add(ColorScheme.LightBlue, new ColorSchemeColors(
                System.Drawing.Color.FromArgb(191, 219, 255),
                System.Drawing.Color.FromArgb(255,255,255),
                System.Drawing.Color.FromArgb(230,242,255),
                System.Drawing.Color.FromArgb(204, 223, 251)));
        }

        private AppearanceService()
        {
        }

        /// <summary>
        /// Writes both settings under keys built from this type's full name, the surface style key
        /// with "_SurfaceStyle" appended; Initialize reads the same keys. Nothing is saved if the
        /// store service isn't registered.
        /// </summary>
        private void CommitChanges()
        {
            Framework.StoreService store = Framework.App.ServiceRegistry.Lookup("SyriFen.Framework.StoreService") as Framework.StoreService;
            if (store != null)
            {
                store[this.GetType().FullName] = m_colorScheme;
                store[this.GetType().FullName + "_SurfaceStyle"] = surfaceStyle;
            }
        }

        /// <summary>
        /// Locks on the Type object so two threads asking at once cannot both create an instance.
        /// </summary>
        public static AppearanceService Instance
        {
            get
            {
                lock (typeof(AppearanceService))
                {
                    if (m_instance == null)
                    {
                        m_instance = new AppearanceService();
                    }
                    return m_instance;
                }
            }
        }

        #region IBootable Members

        /// <summary>
        /// Guarded by started, so a second call does nothing until Shutdown resets the flag.
        /// Registration comes first, before the stored values are loaded.
        /// </summary>
        void IBootable.Initialize()
        {
            lock (this)
            {
                if (!this.started)
                {
                    Framework.App.ServiceRegistry.Add(this.GetType().FullName, this);

                    // Set before the store is consulted, so a missing store or a missing key
                    // leaves the first enum name, SteelBlue.
                    this.m_colorScheme = EnumerateColorSchemes[0];

                    Framework.StoreService store = Framework.App.ServiceRegistry.Lookup("SyriFen.Framework.StoreService") as Framework.StoreService;
                    if (store != null)
                    {
                        object stored;
                        // stored.ToString() is taken as is; a name that doesn't exactly match an
                        // enum name is replaced by the default below.
                        stored = store[this.GetType().FullName];
                        if (stored != null)
                        {
                            this.m_colorScheme = stored.ToString();
                        }

                        stored = store[this.GetType().FullName + "_SurfaceStyle"];
                        if (stored != null)
                        {
                            // The stored object is cast directly, so it must be a boxed
                            // SurfaceStyle, as CommitChanges writes it. Assigning through the
                            // property also raises Change during boot.
                            this.SurfaceStyle = (SurfaceStyle)stored;
                        }
                    }

                    // Exact, case-sensitive comparison with the enum names: a stored "steelblue"
                    // is not found and becomes "SteelBlue". This check keeps SetColors from
                    // throwing on an unknown name.
                    bool found = false;
                    for(int i=0;i<AppearanceService.EnumerateColorSchemes.Length;i++)
                    {
                        if (AppearanceService.EnumerateColorSchemes[i] == this.m_colorScheme)
                        {
                            found = true;
                        }
                    }

                    if (found == false)
                    {
                        this.m_colorScheme = EnumerateColorSchemes[0];
                    }

                    // Colours are applied only after validation, still inside the lock and before
                    // started is set.
                    SetColors(m_colorScheme);

                    this.started = true;
                }
            }
        }

        /// <summary>
        /// Case-sensitive parse: a name outside the enum throws ArgumentException, and a numeric
        /// string parses but has no table entry, so the lookup throws KeyNotFoundException.
        /// </summary>
        private static void SetColors(string colorScheme)
        {
            ColorScheme scheme = (ColorScheme)Enum.Parse(typeof(ColorScheme), colorScheme, false);
            AppearanceService.ApplyColorScheme(scheme);
        }

        /// <summary>
        /// EditArea is always white whatever the scheme; the other five bases come from the
        /// scheme's colours. Keep any new basis assignment between SupressChangedEvent and
        /// ReleaseChangedEvent like the existing ones.
        /// </summary>
        private static void ApplyColorScheme(ColorScheme scheme)
        {
            ColorSchemeColors colors = AppearanceService.colorSchemeColors[scheme];
            Controls.Library.AppColors.SupressChangedEvent();
            Controls.Library.AppColors.Surface.Basis = new Library.ColorDrawingPack(colors.SurfaceColor);
            Controls.Library.AppColors.DialPad.Basis = new Library.ColorDrawingPack(colors.DialPadColor);

            Controls.Library.AppColors.EditArea.Basis =
                new Library.ColorDrawingPack(System.Drawing.Color.White);

            Controls.Library.AppColors.FlatControl.Basis =
                new Library.ColorDrawingPack(colors.LightColor);

            Controls.Library.AppColors.FlatArea.Basis =
                new Library.ColorDrawingPack(colors.DarkColor);

            Controls.Library.AppColors.Sidebar.Basis = 
                new Library.ColorDrawingPack(colors.SideBarColor);
            
            Controls.Library.AppColors.ReleaseChangedEvent();
        }

        /// <summary>
        /// Acts only if Initialize ran. The service is removed from the registry before saving;
        /// CommitChanges looks the store up through the registry, so the store service must still
        /// be registered at this point.
        /// </summary>
        void IBootable.Shutdown()
        {
            lock (this)
            {
                if (this.started)
                {
                    Framework.App.ServiceRegistry.Remove(this.GetType().FullName);
                    this.CommitChanges();
                    this.started = false;
                }
            }
        }

        /// <summary>
        /// Raised when Scheme actually changes and on every SurfaceStyle assignment, including the
        /// one Initialize makes from stored data.
        /// </summary>
        public delegate void AppearanceChanged();
        public event AppearanceChanged Change;

        string IBootable.ID
        {
            get { return "Appearance"; }
        }
        #endregion

        /// <summary>
        /// Both accessors lock on the instance, the same lock Initialize and Shutdown hold, so a
        /// read never sees a half-finished change.
        /// </summary>
        public string Scheme
        {
            get 
            {
                lock (this)
                {
                    return this.m_colorScheme;
                }
            }
            set 
            {
                lock (this)
                {
                    // The value must not be null, since Equals is called on it, and should be a
                    // name from EnumerateColorSchemes, since SetColors throws for others. Setting
                    // the current name does nothing: no reapply, no save, no Change.
                    string transfer = value;
                    if (transfer.Equals(this.m_colorScheme) == false)
                    {
                        this.m_colorScheme = transfer;
                        // Order: store the name, apply colours, persist, then notify, so handlers
                        // of Change find the new colours already in AppColors.
                        SetColors(this.m_colorScheme);
                        CommitChanges();
                        SyriFen.Library.Events.FireAsync(this.Change);
                    }
                }
            }
        }

        /// <summary>
        /// Static, shared by every caller, and SilverMetal until a stored value or an assignment
        /// replaces it.
        /// </summary>
        private static SurfaceStyle surfaceStyle = SurfaceStyle.SilverMetal;
        
        public SurfaceStyle SurfaceStyle
        {
            get 
            {
                return surfaceStyle;
            }
            // Unlike Scheme, this setter takes no lock, doesn't compare with the old value and
            // doesn't save; the value reaches the store only through CommitChanges, on Shutdown or
            // on the next Scheme change.
            set
            {
                surfaceStyle = value;
                SyriFen.Library.Events.FireAsync(this.Change);
            }
        }

        /// <summary>
        /// Builds a new array on each call; Enum.GetNames orders names by enum value, which here is
        /// declaration order, so index 0 is SteelBlue.
        /// </summary>
        public static string[] EnumerateColorSchemes
        {
            get
            {
                return Enum.GetNames(typeof(ColorScheme));
            }
        }

        /// <summary>
        /// Returns a new 16x16 bitmap the caller must dispose: a black one-pixel border, then from
        /// the left a 4-pixel surface band (x 1-4), a 2-pixel dark band (x 5-6) and an 8-pixel
        /// light band (x 7-14), each 14 pixels tall. Throws for a name outside the enum.
        /// </summary>
        public static System.Drawing.Image ColorSchemeToImage(string colorScheme)
        {
            ColorScheme scheme = (ColorScheme)Enum.Parse(typeof(ColorScheme), colorScheme, false);
            System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(16, 16);
            ColorSchemeColors colors = AppearanceService.colorSchemeColors[scheme];
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp);
            using (System.Drawing.Brush b = new System.Drawing.SolidBrush(colors.SurfaceColor))
            {
                g.FillRectangle(b, 1, 1, 4, 14);
            }
            using (System.Drawing.Brush b = new System.Drawing.SolidBrush(colors.DarkColor))
            {
                g.FillRectangle(b, 5, 1, 2, 14);
            }
            using (System.Drawing.Brush b = new System.Drawing.SolidBrush(colors.LightColor))
            {
                g.FillRectangle(b, 7, 1, 8, 14);
            }
            g.DrawRectangle(System.Drawing.Pens.Black, 0, 0, 15, 15);
            return bmp;
        }

        /// <summary>
        /// Returns the localized name from the "SyriFen.Controls.Messages" resources. If the scheme
        /// cannot be parsed, or the lookup throws, the error is logged and an empty string is
        /// returned.
        /// </summary>
        public static string ColorSchemeToDisplayName(string colorScheme)
        {
            // Stays empty when parsing or the resource lookup throws, so callers get "" rather
            // than an exception.
            string answer = string.Empty;
            try
            {
                System.Resources.ResourceManager resMgr = new System.Resources.ResourceManager(
                    "SyriFen.Controls.Messages", System.Reflection.Assembly.GetExecutingAssembly());
                ColorScheme scheme = (ColorScheme)Enum.Parse(typeof(ColorScheme), colorScheme, false);

                switch(scheme)
                {
                    case ColorScheme.SteelBlue:
                        answer = SyriFen.Library.LocalizationHelper.LoadString("steelblue", resMgr);
                        break;
                    case ColorScheme.Papaya:
                        answer = SyriFen.Library.LocalizationHelper.LoadString("papaya", resMgr);
                        break;
                    case ColorScheme.Olive:
                        answer = SyriFen.Library.LocalizationHelper.LoadString("olive", resMgr);
                        break;
                    case ColorScheme.Glacier:
                        answer = SyriFen.Library.LocalizationHelper.LoadString("glacier", resMgr);
                        break;
                    case ColorScheme.Grey:
                        // Grey's resource key carries an "rs_" prefix, unlike every other scheme
                        // key here.
                        answer = SyriFen.Library.LocalizationHelper.LoadString("rs_grey", resMgr);
                        break;
                    case ColorScheme.Mauve:
                        answer = SyriFen.Library.LocalizationHelper.LoadString("mauve", resMgr);
                        break;
                    case ColorScheme.Orange:
                        answer = SyriFen.Library.LocalizationHelper.LoadString("orange", resMgr);
                        break;
                    case ColorScheme.Sand:
                        answer = SyriFen.Library.LocalizationHelper.LoadString("sand", resMgr);
                        break;
                    case ColorScheme.MidnightGlacier:
                        answer = SyriFen.Library.LocalizationHelper.LoadString("midnightglacier", resMgr);
                        break;
                    case ColorScheme.Reverso:
                        answer = SyriFen.Library.LocalizationHelper.LoadString("reverso", resMgr);
                        break;
                    case ColorScheme.Museum:
                        answer = SyriFen.Library.LocalizationHelper.LoadString("museum", resMgr);
                        break;
                    case ColorScheme.Succulent:
                        answer = SyriFen.Library.LocalizationHelper.LoadString("succulent", resMgr);
                        break;
                    case ColorScheme.Octopus:
                        answer = SyriFen.Library.LocalizationHelper.LoadString("octopus", resMgr);
                        break;
                    case ColorScheme.NightCourtyard:
                        answer = SyriFen.Library.LocalizationHelper.LoadString("nightcourtyard", resMgr);
                        break;
                    case ColorScheme.Lionfish:
                        answer = SyriFen.Library.LocalizationHelper.LoadString("lionfish", resMgr);
                        break;
                    case ColorScheme.Chemistry:
                        answer = SyriFen.Library.LocalizationHelper.LoadString("chemistry", resMgr);
                        break;
                    case ColorScheme.Pond:
                        answer = SyriFen.Library.LocalizationHelper.LoadString("pond", resMgr);
                        break;
                    case ColorScheme.Sells:
                        answer = SyriFen.Library.LocalizationHelper.LoadString("sells", resMgr);
                        break;
                    case ColorScheme.Treadles:
                        answer = SyriFen.Library.LocalizationHelper.LoadString("treadles", resMgr);
                        break;
                    case ColorScheme.Uncouple:
                        answer = SyriFen.Library.LocalizationHelper.LoadString("uncouple", resMgr);
                        break;
                    case ColorScheme.Animus:
                        answer = SyriFen.Library.LocalizationHelper.LoadString("animus", resMgr);
                        break;
                    case ColorScheme.LightBlue:
                        answer = SyriFen.Library.LocalizationHelper.LoadString("lightblue", resMgr);
                        break;
                    case ColorScheme.MidnightSnowball:
                        answer = SyriFen.Library.LocalizationHelper.LoadString("midnightsnowball", resMgr);
                        break;
                    case ColorScheme.Teal:
                        answer = SyriFen.Library.LocalizationHelper.LoadString("teal", resMgr);
                        break;
                    case ColorScheme.Tan:
                        answer = SyriFen.Library.LocalizationHelper.LoadString("tan", resMgr);
                        break;
                    // Each defined member has its own case; this branch is reached by a numeric
                    // string such as "99", which Enum.Parse accepts, and Enum.GetName then returns
                    // null, so the method returns null.
                    default:
                        answer = Enum.GetName(typeof(ColorScheme), scheme);
                        break;
                }
            }
            catch(Exception) 
            {
                // Every exception, whether from the parse, the resource manager or the string
                // lookup, is logged under "Colors" with this one message.
                SyriFen.Application.Log.LogError("Colors", "Color scheme does not exist");
            }
            return answer;
        }

    }
}
