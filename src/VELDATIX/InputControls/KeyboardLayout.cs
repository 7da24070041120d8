/*
 * Models serializable keyboard layouts, loaded from an embedded default plus XML files in a
 * Layouts folder beside the entry executable. It also provides a WPF converter that turns a layout
 * id into its registry display name. LoadLayouts fills two tables, id to layout and file name to
 * id, which ActivateLayout and ForceLanguage later use to swap the visible key collection, so it
 * must run before any activation. Setters raise PropertyChanged so bound views follow key and size
 * changes.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Data;
using System.IO;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;

namespace VELDATIX.InputControls
{
    using VELDATIX.InputControls.Common;

    /// <summary>
    /// XmlInclude lets XmlSerializer handle KeyboardLayout where a Layout is declared. Only public
    /// members such as KeyboardLayoutId are serialized; the internal fields are runtime state.
    /// </summary>
    [XmlInclude(typeof(KeyboardLayout))]
    public class Layout : INotifyPropertyChanged 
    {
        internal Int64 LayoutIdValue;
        internal Int64 ActiveLayoutId;
        internal Dictionary<Int64, Layout> LayoutsById;

        public Int64 KeyboardLayoutId 
        {
            get { return LayoutIdValue; }
            set
            {
                LayoutIdValue = value;
                RaisePropertyChanged("KeyboardLayoutId");
            }
        }

        public virtual Dictionary<string, Int64> LoadLayouts()
        {
            return new Dictionary<string, long>();
        }

        public virtual void ActivateLayout(Int64 layoutid)
        {
            ActiveLayoutId = layoutid;
        }

        internal void RaisePropertyChanged(String info)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }

       #region INotifyPropertyChanged Members

       public event PropertyChangedEventHandler PropertyChanged;

       [XmlIgnore]
       public List<Int64> AvailableLayouts
       {
           // This is queried from the system on every access and left out of the XML.
           get
           {
               return WinApi.GetAvailableKeyboardLayouts();
           }
       }

       #endregion

       /// <summary>
       /// The upper 16 bits of the active layout are compared with hex value names under the
       /// language groups key: 0x04090409 shifts to 0x0409, which a value named "409" matches, and
       /// that value's text is returned upper-cased. With no match the number comes back in
       /// decimal, here "1033". A value name that isn't hex throws.
       /// </summary>
       public static string GetCurrentLanguageTag()
       {
           Int64 languageId = WinApi.GetActiveKeyboardLayout();
           languageId = languageId >> 16;

           Microsoft.Win32.RegistryKey languageGroups = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\NLS\Language Groups");
           string[] valueNames = languageGroups.GetValueNames();
           foreach (string valueName in valueNames)
           {
               Int64 key = Int64.Parse(valueName, System.Globalization.NumberStyles.HexNumber);
               if (key == languageId)
               {
                   object value= languageGroups.GetValue(valueName);
                   languageGroups.Close();
                   return value.ToString().ToUpper();
               }
           }

           languageGroups.Close();
           return languageId.ToString();
       }

    public Layout()
        {
            this.LayoutsById = new Dictionary<Int64, Layout>();
        }


    }

    public class KeyboardLayout : Layout
    {
        string LayoutResourceRoot = @"Layouts";
        Dictionary<string, Int64> LayoutLookup = new Dictionary<string, Int64>();

        private ObservableCollection<Key> keys_;

        public ObservableCollection<Key> Keys
        {
            get { return this.keys_; }
            set
            {
                this.keys_ = value;
                RaisePropertyChanged("Keys");
            }
        }

        private double width_, height_;

        public double Width
        {
            get { return this.width_; }
            set
            {
                this.width_ = value;
                RaisePropertyChanged("Width");
            }
        }

        public double Height
        {
            get { return height_; }
            set
            {
                height_ = value;
                RaisePropertyChanged("Height");
            }
        }

        public override Dictionary<string, Int64> LoadLayouts()
        {
            {
                // Both tables are rebuilt on every call.
                LayoutsById = new Dictionary<Int64, Layout>();
                LayoutLookup = new Dictionary<string, Int64>();

                // When the Layouts folder is missing it is created, so GetFiles below doesn't fail
                // on it.
                String applicationLocation = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                String layoutPath = String.Format(@"{0}\{1}", applicationLocation, LayoutResourceRoot);

                DirectoryInfo dInfo = new DirectoryInfo(applicationLocation);
                DirectorySecurity dSecurity = dInfo.GetAccessControl();

                String user = WindowsIdentity.GetCurrent().Name;

                dSecurity.AddAccessRule(new FileSystemAccessRule(user, FileSystemRights.FullControl, AccessControlType.Allow));

                if (!(Directory.Exists(layoutPath)))
                    Directory.CreateDirectory(layoutPath);

                string[] layouts = Directory.GetFiles(layoutPath);

                // The embedded QWERTY layout is registered first under the name QWERTY, which
                // gives ForceLanguage a fallback even when the folder is empty.
                KeyboardLayout layout = (KeyboardLayout)Serializer.Instance.Load(typeof(KeyboardLayout).Assembly.GetManifestResourceStream(@"VELDATIX.InputControls.Data.QWERTY.layout"), typeof(KeyboardLayout));

                LayoutsById.Add(layout.KeyboardLayoutId, layout);
                LayoutLookup.Add("QWERTY", layout.KeyboardLayoutId);


                for (int i = 0; i < layouts.Length; i++)
                {
                    // Serializer.Load returns null after showing a message for a file that won't
                    // deserialize, so that file is skipped. Later entries replace earlier ones
                    // that share an id or a name, so a file named QWERTY.layout takes over the
                    // QWERTY name.
                    layout = (KeyboardLayout)Serializer.Instance.Load(layouts[i], typeof(KeyboardLayout));

                    if (layout != null)
                    {
                        if (LayoutsById.ContainsKey(layout.KeyboardLayoutId))
                            LayoutsById.Remove(layout.KeyboardLayoutId);

                        LayoutsById.Add(layout.KeyboardLayoutId, layout);

                        String name = Path.GetFileNameWithoutExtension(layouts[i]);
                        if (LayoutLookup.ContainsKey(name))
                            LayoutLookup.Remove(name);

                        LayoutLookup.Add(name, layout.KeyboardLayoutId
                            );
                    }
                }

                // The caller gets the LayoutLookup instance itself, not a copy.
                return LayoutLookup;
            }
        }

        /// <summary>
        /// ActiveLayoutId starts at 0, so activating id 0 on a fresh instance does nothing.
        /// </summary>
        public override void ActivateLayout(Int64 layoutid)
        {
            if (ActiveLayoutId == layoutid)
                return;

            ForceLanguage(layoutid);
        }

        /// <summary>
        /// This swaps in the stored layout's own Keys collection without checking the current id.
        /// An unknown id shows the QWERTY keys but is still recorded as active, so later
        /// ActivateLayout calls with it return early. Before LoadLayouts has run, the QWERTY lookup
        /// throws KeyNotFoundException.
        /// </summary>
        public void ForceLanguage(Int64 layoutid)
        {
            if (LayoutsById.ContainsKey(layoutid))
                Keys = (LayoutsById[layoutid] as KeyboardLayout).Keys;
            else
                Keys = (LayoutsById[LayoutLookup["QWERTY"]] as KeyboardLayout).Keys;

            ActiveLayoutId = layoutid;

        }

        #region Initialize

        public KeyboardLayout()
        {
            this.keys_ = new ObservableCollection<Key>();

            Width = 720;
            Height = 300;
        }

        #endregion

        private void WriteResourceToFile(string resourceName, string fileName)
        {
            Stream input = typeof(KeyboardLayout).Assembly.
                GetManifestResourceStream(resourceName);

            if (input != null)
            {

                byte[] bytes = new byte[input.Length];
                input.Read(bytes, 0, bytes.Length);

                using (FileStream fs = new FileStream(fileName, FileMode.Create))
                {
                    fs.Write(bytes, 0, bytes.Length);
                }
            }
        }

    }

    public class KeyboardLayoutConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// The value must be a boxed Int64. Subkey names are parsed as hex and compared with the
        /// id's upper 16 bits, so 0x04090409 matches a subkey named "00000409". The first match
        /// that has Layout Text returns that text; with none, the id comes back unchanged.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return null;

            Int64 layoutId = (Int64)value;

            Microsoft.Win32.RegistryKey keyboardLayouts = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\Control\Keyboard Layouts");
            string[] subKeyNames = keyboardLayouts.GetSubKeyNames();

            foreach (string subKeyName in subKeyNames)
            {
                Int64 key = Int64.Parse(subKeyName, System.Globalization.NumberStyles.HexNumber);
                Int64 fragment = layoutId >> 16;
                if (fragment == key)
                {

                    Microsoft.Win32.RegistryKey layoutKey = keyboardLayouts.OpenSubKey(subKeyName);
                    Object name = (layoutKey.GetValue("Layout Text"));
                    layoutKey.Close();
                    if (name != null)
                    {
                        keyboardLayouts.Close();
                        return name;
                    }

                }

            }

            keyboardLayouts.Close();
            return value;
        }

        /// <summary>
        /// The conversion is one-way, and the value passes back unchanged.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        #endregion
    }
}
