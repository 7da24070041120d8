using System.Collections.Generic;
using Xunit;

namespace VELDATIX.InputControls.Tests
{
    public class KeyTests
    {
        [Fact]
        public void EqualsComparesBothCodesAndNothingElse()
        {
            var key = new Key('a', 'A');
            Assert.Equal(new Key('a', 'A') { Left = 100, Width = 80, Text = "a", IsSelected = true, IsSpecial = true }, key);
            Assert.NotEqual(new Key('a', 'B'), key);
            Assert.NotEqual(new Key('b', 'A'), key);
            Assert.False(key.Equals("a"));
            Assert.Single(new HashSet<Key> { key, new Key('a', 'A') });
        }

        [Fact]
        public void OnlyTheIntConstructorMakesASpecialKey()
        {
            Assert.True(Key.ENTER.IsSpecial);
            Assert.False(new Key('a').IsSpecial);
            Assert.False(new Key('a', 'A').IsSpecial);
        }
    }
}
