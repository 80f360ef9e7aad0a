/*
 * Checks the tag factory, UID hex parsing and printing, and the conversion of tag types to and
 * from display names.
 */
using System;
using Xunit;

namespace Quabera.Tests
{
    public class TagTests
    {
        [Fact]
        public void CreateBuildsTheClassOfTheTagType()
        {
            Uid uid = new Uid("E004");

            Assert.Equal(TagType.ICode, Assert.IsType<ICodeTag>(Tag.Create(uid, TagType.ICode, null)).TagType);
            Assert.Equal(TagType.Iso15693, Assert.IsType<Iso15693Tag>(Tag.Create(uid, TagType.Iso15693, null)).TagType);
            Assert.Equal(TagType.Mode3, Assert.IsType<Mode3Tag>(Tag.Create(uid, TagType.Mode3, null)).TagType);
            Assert.Equal(TagType.Gen2, Assert.IsType<Gen2Tag>(Tag.Create(uid, TagType.Gen2, null)).TagType);
            // Assert.Throws needs the exact type, so Hitag1 must raise a plain Exception.
            Assert.Throws<Exception>(() => Tag.Create(uid, TagType.Hitag1, null));
        }

        [Fact]
        public void UidParsesAndPrintsHex()
        {
            Uid uid = new Uid("04a1");

            // Lowercase input prints back in uppercase.
            Assert.Equal("04A1", uid.ToString());
            Assert.Equal(0x04A1, (long)uid);
            // An odd count of hex digits throws FormatException.
            Assert.Throws<FormatException>(() => new Uid("04A"));
        }

        [Fact]
        public void TagTypesHaveDisplayNames()
        {
            Assert.Equal("EPC Class 1 Gen. 2", TagType.Gen2.GetDisplayString());
            // The display name maps back to its tag type.
            Assert.Equal(TagType.Iso15693, TagTypeMethods.GetTagTypeFromDisplayString("ISO 15693"));
        }
    }
}
