/*
 * Pins the output of Util's size formatter and character filter to fixed examples, and turns off
 * parallel test runs for the whole assembly.
 */
using selsaRix;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SmartRecovery.Tests
{
    public class UtilTests
    {
        /// <summary>
        /// A size exactly at 1024 of a unit stays in that unit, and one byte more moves it up a
        /// unit. So 1048576 prints 1024 KB and 1048577 prints 1 MB. A fraction such as 1.5 is
        /// shown, but 1.0000009 prints as 1.
        /// </summary>
        [Theory]
        [InlineData(0, "0 B")]
        [InlineData(1024, "1024 B")]
        [InlineData(1536, "1.5 KB")]
        [InlineData(1048576, "1024 KB")]
        [InlineData(1048577, "1 MB")]
        [InlineData(1073741824, "1024 MB")]
        [InlineData(5368709120, "5 GB")]
        [InlineData(1099511627776, "1024 GB")]
        [InlineData(1649267441664, "1.5 TB")]
        public void ConversionSimpleSizeTakesTheUnitAboveEachBoundary(long size, string text)
        {
            Assert.Equal(text, Util.ConversionSimpleSize(size));
        }

        [Fact]
        public void RemoveSpecialCharactersKeepsOnlyTheBuildIdCharacters()
        {
            Assert.Equal("MyDisk1.img", Util.RemoveSpecialCharacters("My Disk-1.img"));
            Assert.Equal("a_b.9", Util.RemoveSpecialCharacters("a_b.9"));
            // Non-ASCII letters, spaces and punctuation are all dropped, which leaves an empty
            // string.
            Assert.Equal("", Util.RemoveSpecialCharacters("中文 !"));
        }
    }
}
