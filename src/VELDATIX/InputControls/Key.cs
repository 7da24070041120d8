using System;
using System.ComponentModel;               // INotifyPropertyChanged
using System.Xml.Serialization;

namespace VELDATIX.InputControls {
    /// <summary>
    /// A class that holds the display and key event information.
    /// </summary>
    [Serializable()]
    public class Key : INotifyPropertyChanged {
        #region Private Members
        int keyCode;
        int shiftKeyCode;
        /// <summary>
        /// This flag backs IsSpecial. It is internal so code in this assembly can read or set it
        /// without going through the property.
        /// </summary>
        internal bool SpecialFlag;
        double left;
        double top;
        double width;
        double height;
        string text;
        bool isSelected;

        #endregion

        #region public Properties

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <value>The text.</value>
        [XmlIgnore]
        public string Text {
            // Text and IsSelected are excluded from XML serialization, so they are lost on an XML
            // round trip while codes and geometry are kept.
            get { return this.text; }
            set {
                this.text = value;
                this.OnPropertyChanged("Text");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is selected; otherwise, <c>false</c>.
        /// </value>
        [XmlIgnore]
        public bool IsSelected {
            get { return this.isSelected; }
            set {
                this.isSelected = value;
                this.OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this key is special.
        /// </summary>
        /// <value><c>true</c> if this key is special; otherwise, <c>false</c>.</value>
        public bool IsSpecial {
            // IsSpecial raises no PropertyChanged, unlike the other public properties, so bindings
            // do not see changes to it.
            get { return this.SpecialFlag; }
            set { SpecialFlag = value; }
        }

        /// <summary>
        /// Gets the shift key code.
        /// </summary>
        public int ShiftKeyCode {
            get { return this.shiftKeyCode; }
            set {
                this.shiftKeyCode = value;
                this.OnPropertyChanged("ShiftKeyCode");
            }
        }

        /// <summary>
        /// Gets the key code.
        /// </summary>
        public int KeyCode {
            get { return this.keyCode; }
            set {
                this.keyCode = value;
                this.OnPropertyChanged("KeyCode");
            }
        }

        /// <summary>
        /// Gets or sets the left.
        /// </summary>
        /// <value>The left.</value>
        public double Left {
            get { return this.left; }
            set {
                this.left = value;
                this.OnPropertyChanged("Left");
            }
        }

        /// <summary>
        /// Gets or sets the top.
        /// </summary>
        /// <value>The top.</value>
        public double Top {
            get { return this.top; }
            set {
                this.top = value;
                this.OnPropertyChanged("Top");
            }
        }

        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        /// <value>The width.</value>
        public double Width {
            get { return this.width; }
            set {
                this.width = value;
                this.OnPropertyChanged("Width");
            }
        }

        /// <summary>
        /// Gets or sets the height.
        /// </summary>
        /// <value>The height.</value>
        public double Height {
            get { return this.height; }
            set {
                this.height = value;
                this.OnPropertyChanged("Height");
            }
        }

        #endregion

        #region Special Keys

        /// <summary>
        /// Gets the BACKSPACE key.
        /// </summary>
        /// <value>The BACKSPACE.</value>
        public static Key BACKSPACE {
            // Each static key getter builds a fresh instance on every read. Changing the layout or
            // selection of one read never affects another, and reference comparison between two
            // reads is always false.
            get { return new Key(8); }
        }

        /// <summary>
        /// Gets the TAB key.
        /// </summary>
        /// <value>The TAB.</value>
        public static Key TAB {
            get { return new Key(9); }
        }

        /// <summary>
        /// Gets the ENTER key.
        /// </summary>
        /// <value>The ENTER.</value>
        public static Key ENTER {
            get { return new Key(13); }
        }

        /// <summary>
        /// Gets the SHIFT key.
        /// </summary>
        /// <value>The SHIFT.</value>
        public static Key SHIFT {
            get { return new Key(16); }
        }

        /// <summary>
        /// Gets the CTRL key.
        /// </summary>
        /// <value>The CTRL.</value>
        public static Key CTRL {
            get { return new Key(17); }
        }

        /// <summary>
        /// Gets the ALT key.
        /// </summary>
        /// <value>The ALT.</value>
        public static Key ALT {
            get { return new Key(18); }
        }

        /// <summary>
        /// Gets the PAUSE/BREAK key
        /// </summary>
        /// <value>The PAUSE_BREAK.</value>
        public static Key PAUSEBREAK {
            get { return new Key(19); }
        }

        /// <summary>
        /// Gets the CAPS LOCK key.
        /// </summary>
        /// <value>The CAPS LOCK.</value>
        public static Key CAPSLOCK {
            get { return new Key(20); }
        }

        /// <summary>
        /// Gets the ESC key.
        /// </summary>
        /// <value>The ESC.</value>
        public static Key ESC {
            get { return new Key(27); }
        }

        /// <summary>
        /// Gets the SPACE key.
        /// </summary>
        /// <value>The SPACE.</value>
        public static Key SPACE {
            get { return new Key(32); }
        }

        /// <summary>
        /// Gets the PAGE UP key.
        /// </summary>
        /// <value>The PAGE UP.</value>
        public static Key PAGEUP {
            get { return new Key(33); }
        }

        /// <summary>
        /// Gets the PAGE DOWN key.
        /// </summary>
        /// <value>The PAGE DOWN.</value>
        public static Key PAGEDOWN {
            get { return new Key(34); }
        }

        /// <summary>
        /// Gets the END key.
        /// </summary>
        /// <value>The END.</value>
        public static Key END {
            get { return new Key(35); }
        }

        /// <summary>
        /// Gets the HOME key.
        /// </summary>
        /// <value>The HOME.</value>
        public static Key HOME {
            get { return new Key(36); }
        }

        /// <summary>
        /// Gets the ARROW-LEFT key.
        /// </summary>
        /// <value>The ARROW-LEFT.</value>
        public static Key KEYLEFT {
            get { return new Key(37); }
        }

        /// <summary>
        /// Gets the ARROW-UP key.
        /// </summary>
        /// <value>The ARROW-UP.</value>
        public static Key KEYUP {
            get { return new Key(38); }
        }

        /// <summary>
        /// Gets the ARROW-RIGHT key.
        /// </summary>
        /// <value>The ARROW-RIGHT.</value>
        public static Key KEYRIGHT {
            get { return new Key(39); }
        }

        /// <summary>
        /// Gets the ARROW-DOWN key.
        /// </summary>
        /// <value>The ARROW-DOWN.</value>
        public static Key KEYDOWN {
            get { return new Key(40); }
        }

        /// <summary>
        /// Gets the INSERT key.
        /// </summary>
        /// <value>The INSERT.</value>
        public static Key INSERT {
            get { return new Key(45); }
        }

        /// <summary>
        /// Gets the DELETE key.
        /// </summary>
        /// <value>The DELETE.</value>
        public static Key DELETE {
            get { return new Key(46); }
        }

        /// <summary>
        /// Gets the WINDOWS key (LEFT and RIGHT).
        /// </summary>
        /// <value>The WINDOWS.</value>
        public static Key WINDOWS {
            get { return new Key(91); }
        }

        /// <summary>
        /// Gets the CONTEXT key.
        /// </summary>
        /// <value>The CONTEXT.</value>
        public static Key CONTEXT {
            get { return new Key(93); }
        }

        /// <summary>
        /// Gets the F1 key.
        /// </summary>
        /// <value>The F1.</value>
        public static Key F1 {
            get { return new Key(112); }
        }

        /// <summary>
        /// Gets the F2 key.
        /// </summary>
        /// <value>The F2.</value>
        public static Key F2 {
            get { return new Key(113); }
        }

        /// <summary>
        /// Gets the F3 key.
        /// </summary>
        /// <value>The F3.</value>
        public static Key F3 {
            get { return new Key(114); }
        }

        /// <summary>
        /// Gets the F4 key.
        /// </summary>
        /// <value>The F4.</value>
        public static Key F4 {
            get { return new Key(115); }
        }

        /// <summary>
        /// Gets the F5 key.
        /// </summary>
        /// <value>The F5.</value>
        public static Key F5 {
            get { return new Key(116); }
        }

        /// <summary>
        /// Gets the F6 key.
        /// </summary>
        /// <value>The F6.</value>
        public static Key F6 {
            get { return new Key(117); }
        }

        /// <summary>
        /// Gets the F7 key.
        /// </summary>
        /// <value>The F7.</value>
        public static Key F7 {
            get { return new Key(118); }
        }

        /// <summary>
        /// Gets the F8 key.
        /// </summary>
        /// <value>The F8.</value>
        public static Key F8 {
            get { return new Key(119); }
        }

        /// <summary>
        /// Gets the F9 key.
        /// </summary>
        /// <value>The F9.</value>
        public static Key F9 {
            get { return new Key(120); }
        }

        /// <summary>
        /// Gets the F10 key.
        /// </summary>
        /// <value>The F10.</value>
        public static Key F10 {
            get { return new Key(121); }
        }

        /// <summary>
        /// Gets the F11 key.
        /// </summary>
        /// <value>The F11.</value>
        public static Key F11 {
            get { return new Key(122); }
        }

        /// <summary>
        /// Gets the F12 key.
        /// </summary>
        /// <value>The F12.</value>
        public static Key F12 {
            get { return new Key(123); }
        }

        /// <summary>
        /// Gets the NUM_LOCK key.
        /// </summary>
        /// <value>The NUM_LOCK.</value>
        public static Key NUMLOCK {
            get { return new Key(144); }
        }

        /// <summary>
        /// Gets the SCROLL_LOCK key.
        /// </summary>
        /// <value>The SCROLL_LOCK.</value>
        public static Key SCROLLOCK {
            get { return new Key(145); }
        }

        /// <summary>
        /// Gets the LANG keys.
        /// </summary>
        /// <value>The LANG.</value>
        public static Key LANG {
            /// <remarks>
            /// Depending on the layout some languages uses 2 special keys, 
            /// These keys don't have a proper key code, so we use '0' here.
            /// For example, the Korean language has HAN and YONG keys. as there
            /// is no HAN_YONG, VK_HANGUEL (and VK_KANA for the Japanese) is used 
            /// instead. 
            /// and VL_JUNGJA, VK_HANJA (and VK_KANJI for Japanese) is used.
            /// reference: msdn > MapVirtualKeys Function > (Win32) Scan Codes     
            /// </remarks>
            get { return new Key(0); }
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="Key"/> class.
        /// </summary>
        public Key() {
            // Every constructor chains here, so a new key is always 40 by 40 unless the layout
            // sets Width and Height later. These setters raise PropertyChanged, but no handler can
            // be attached yet.
            this.Width = 40;
            this.Height = 40;
        }
        #endregion

        #region XAML Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="Key"/> class.
        /// </summary>
        /// <param name="keyCode">The key code.</param>
        public Key(int keyCode)
            : this() {
            // The integer constructor marks the key as special. The static key properties below
            // use it, so BACKSPACE, ENTER and the rest all report IsSpecial as true with a
            // ShiftKeyCode of 0.
            this.keyCode = keyCode;
            // The char constructors reset this to false after chaining here, so only keys built
            // from an int stay special.
            this.SpecialFlag = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Key"/> class.
        /// </summary>
        /// <param name="keyData">The key data.</param>
        /// <param name="shiftKeyData">The shift key data.</param>
        public Key(char keyData, char shiftKeyData) :
            this((int)keyData) {
            // The char is widened to int, so the shifted code is its UTF-16 value; for example,
            // 'A' gives 65. The field is written directly, so no ShiftKeyCode notification fires
            // during construction.
            this.shiftKeyCode = shiftKeyData;
            // This overrides the true set by the integer constructor it chains through; the order
            // matters.
            this.SpecialFlag = false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Key"/> class.
        /// </summary>
        /// <param name="keyData">The key data.</param>
        public Key(char keyData)
            : this() {
            // A key built from one char keeps ShiftKeyCode at 0, so it compares unequal to a key
            // with the same char and a non-zero shifted code.
            this.keyCode = keyData;
            this.SpecialFlag = false;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Two keys are equal when both codes match. Position, size, text, selection and the
        /// special flag are ignored, so differently laid-out copies of the same key compare equal.
        /// </summary>
        public override bool Equals(object obj) {
            Key other = obj as Key;
            // A null or non-Key argument fails the cast and yields false instead of throwing.
            return other != null && this.KeyCode == other.KeyCode && this.ShiftKeyCode == other.ShiftKeyCode;
        }

        public override int GetHashCode() {
            return this.KeyCode ^ (this.ShiftKeyCode << 16);
        }

        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        internal void OnPropertyChanged(string propertyName) {
            // The handler is read twice here. Callers are expected to be on one thread, since
            // removing the handler between the test and the call would hit null.
            if (this.PropertyChanged != null) {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
