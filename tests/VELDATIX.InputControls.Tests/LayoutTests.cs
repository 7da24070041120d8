using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Xunit;

namespace VELDATIX.InputControls.Tests
{
    public class LayoutTests
    {
        static KeyboardLayout Read(Stream stream)
        {
            return (KeyboardLayout)new XmlSerializer(typeof(KeyboardLayout)).Deserialize(stream);
        }

        [Fact]
        public void SaveWritesTheLayoutWithoutTextAndSelection()
        {
            var layout = new KeyboardLayout { KeyboardLayoutId = 0x04190419 };
            layout.Keys.Add(new Key('a', 'A') { Left = 10, Top = 70, Text = "a", IsSelected = true });
            layout.Keys.Add(new Key(13) { Left = 645, Top = 115, Width = 60, Height = 85 });
            string file = Path.GetTempFileName();
            try
            {
                Assert.True(Serializer.Instance.Save(file, layout));
                Assert.DoesNotContain("<Text>", File.ReadAllText(file));

                KeyboardLayout read;
                using (var stream = File.OpenRead(file))
                    read = Read(stream);

                Assert.Equal(0x04190419, read.KeyboardLayoutId);
                Key a = read.Keys[0], enter = read.Keys[1];
                Assert.Equal(new Key('a', 'A'), a);
                Assert.False(a.IsSpecial);
                Assert.Null(a.Text);
                Assert.False(a.IsSelected);
                Assert.Equal(new[] { 10d, 70, 40, 40 }, new[] { a.Left, a.Top, a.Width, a.Height });
                Assert.Equal(Key.ENTER, enter);
                Assert.True(enter.IsSpecial);
                Assert.Equal(new[] { 645d, 115, 60, 85 }, new[] { enter.Left, enter.Top, enter.Width, enter.Height });

                Assert.False(Serializer.Instance.Save(file, new Dictionary<string, long>()));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void BuiltInQwertyLayoutShipsInTheAssembly()
        {
            KeyboardLayout qwerty;
            using (var stream = typeof(KeyboardLayout).Assembly.GetManifestResourceStream("VELDATIX.InputControls.Data.QWERTY.layout"))
                qwerty = Read(stream);

            Assert.Equal(67699721, qwerty.KeyboardLayoutId);
            // Function keys, then the number, top letter, home, bottom and space rows.
            Assert.Equal(new[] { 10d, 70, 115, 160, 205, 250 }, qwerty.Keys.Select(k => k.Top).Distinct());
            foreach (Key key in new[] { Key.ESC, Key.F12, new Key('1', '!'), Key.BACKSPACE, new Key('q', 'Q'), Key.ENTER,
                new Key('a', 'A'), Key.CAPSLOCK, new Key('/', '?'), Key.LANG, Key.SPACE, Key.KEYDOWN })
                Assert.Contains(key, qwerty.Keys);
        }

        [Fact]
        public void ActivateLayoutSwitchesToTheLoadedLayoutOnce()
        {
            var keyboard = new KeyboardLayout();
            var german = new KeyboardLayout();
            german.Keys.Add(new Key('z', 'Z'));
            var layoutsById = (Dictionary<long, Layout>)Internals.Field(keyboard, "LayoutsById");
            layoutsById.Add(0x04070407, german);

            keyboard.ActivateLayout(0x04070407);
            Assert.Same(german.Keys, keyboard.Keys);

            var edited = new ObservableCollection<Key>();
            keyboard.Keys = edited;
            keyboard.ActivateLayout(0x04070407);
            Assert.Same(edited, keyboard.Keys);
        }
    }
}
