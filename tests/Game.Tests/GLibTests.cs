/*
 * These tests exercise GLib's helpers on their own, with no game or server. They cover a version
 * serialized into a GUtStream and read back, hex UTF-8 decoding of mail text, and conversion
 * between server Unix time and DateTime.
 */
using System;
using GLib;
using Xunit;

namespace Game.Tests
{
    public class GLibTests
    {
        [Fact]
        public void AVersionWrittenToAStreamReadsBackAndAnEmptyStreamKeepsTheValue()
        {
            var stream = new GUtStream();
            // The modify number 70000 does not fit in 16 bits, so it must come back whole.
            new GMnVersion(1, 2, 300, 70000, "").SerializeTo(stream);
            var read = new GMnVersion();
            read.SerializeFrom(stream);
            Assert.Equal(new uint[] { 1, 2, 300, 70000 }, new[] { read.ProductNo(), read.MajorNo(), read.MinorNo(), read.ModifyNo() });

            // SerializeFrom has consumed the stream, so this read fails and leaves the 7
            // untouched.
            uint value = 7;
            Assert.False(stream.Read(ref value, 1));
            Assert.Equal(7u, value);
        }

        [Fact]
        public void MailTextComesHexEncodedAndPlainTextStaysAsItIs()
        {
            Assert.Equal("Hi é", GUtJsSerializeRead.HexUTF8Decode("486920C3A9"));
            Assert.Equal("plain", GUtJsSerializeRead.HexUTF8Decode("plain"));
        }

        [Fact]
        public void ServerTimeRoundTripsThroughUnixTime()
        {
            var date = new DateTime(2026, 12, 10, 18, 0, 0, DateTimeKind.Utc);
            // The same value is checked in both directions, so each conversion undoes the other.
            Assert.Equal(1796925600L, GUtTime.DataTimeToUnixTime(date));
            Assert.Equal(date, GUtTime.UnixTimeToDateTime(1796925600L));
        }
    }
}
