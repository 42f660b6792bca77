/*
 * Pins down static helpers: conversions that fall back to a default, version and address
 * comparison, XML tag wrapping and angle parsing and formatting. It also covers hex and bit
 * output, plane and spherical geometry, the trace logger and how raw port values decode into
 * sensor states. Some tests set the current culture or the static logger flag, which is
 * process-wide state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using Navigator.Brivetia.Services.SensorFunctions;
using Xunit;

public class UtilitiesTests
{
    [Fact]
    public void ValueConversionFallsBackToTheDefault()
    {
        // Fixes the culture so that 12.5 and the date strings parse the same on any machine.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        DateTime def = new DateTime(2000, 1, 1);
        Assert.Equal(42, NavigatorUtilities.ConvertToInt32("42", 7));
        Assert.Equal(7, NavigatorUtilities.ConvertToInt32("", 7));
        Assert.Equal(7, NavigatorUtilities.ConvertToInt32("4x", 7));
        // Empty, malformed or too large for an Int32, the text returns the default instead of
        // throwing.
        Assert.Equal(7, NavigatorUtilities.ConvertToInt32("99999999999", 7));
        Assert.Equal(12.5m, NavigatorUtilities.ConvertToDecimal("12.5"));
        Assert.Equal(1.5m, NavigatorUtilities.ConvertToDecimal("bad", 1.5m));
        Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), NavigatorUtilities.ConvertToDateTime("2024-05-06 07:08:09", def));
        Assert.Equal(def, NavigatorUtilities.ConvertToDateTime("bad", def));
        Assert.Equal(new TimeSpan(1, 2, 3), NavigatorUtilities.ConvertToTimeSpan("01:02:03", TimeSpan.Zero));
        // 25:00 is no valid TimeSpan string, so the default returns. A number is read as seconds,
        // and 0 falls back to the default.
        Assert.Equal(TimeSpan.Zero, NavigatorUtilities.ConvertToTimeSpan("25:00", TimeSpan.Zero));
        Assert.Equal(TimeSpan.FromSeconds(90), NavigatorUtilities.ConvertToTimeSpan(90, TimeSpan.Zero));
        Assert.Equal(TimeSpan.MaxValue, NavigatorUtilities.ConvertToTimeSpan(0, TimeSpan.MaxValue));
        // Only null and the empty string count as empty; TestNull replaces only null.
        Assert.True(NavigatorUtilities.AskNull(null) && NavigatorUtilities.AskNull(""));
        Assert.False(NavigatorUtilities.AskNull(" "));
        Assert.Equal("d", NavigatorUtilities.TestNull(null, "d"));
        Assert.Equal("", NavigatorUtilities.TestNull("", "d"));
        // DateTimeDistance is the first time minus the second in seconds, so it is negative here;
        // the Module form is its absolute value.
        Assert.Equal(-90, NavigatorUtilities.DateTimeDistance(def, def.AddSeconds(90)));
        Assert.Equal(90, NavigatorUtilities.DateTimeDistanceModule(def, def.AddSeconds(90)));
        // The tolerance is relative: 104 lies within 5 percent of 100 and 106 does not, and the
        // same holds for negative values.
        Assert.True(NavigatorUtilities.ComapareDecimal(104, 100, 0.05m));
        Assert.False(NavigatorUtilities.ComapareDecimal(106, 100, 0.05m));
        Assert.True(NavigatorUtilities.ComapareDecimal(-100, -100, 0.05m));
        Assert.False(NavigatorUtilities.ComapareDecimal(-106, -100, 0.05m));
    }

    [Fact]
    public void VersionsAndAddressesCompare()
    {
        Assert.Equal(10200304, NavigatorUtilities.VersionToInteger("1.2.3.4"));
        // Parts compare as numbers, so 4 is below 10, and missing parts count as zero, so 1.2
        // equals 1.2.0.
        Assert.Equal(-1, NavigatorUtilities.CompareSoftwareVersion("1.2.3.4", "1.2.3.10"));
        Assert.Equal(1, NavigatorUtilities.CompareSoftwareVersion("2.0", "1.9.9.9"));
        Assert.Equal(0, NavigatorUtilities.CompareSoftwareVersion("1.2", "1.2.0"));
        Assert.Equal(1, NavigatorUtilities.CompareIPAdress("192.168.0.1", "10.0.0.1"));
        Assert.Equal(-1, NavigatorUtilities.CompareIPAdress("10.0.0.1", "10.0.0.2"));
        Assert.Equal(0, NavigatorUtilities.CompareIPAdress("10.0.0.1", "10.0.0.1"));
    }

    [Fact]
    public void TagWrapsAndUnwrapsEscapedText()
    {
        string xml = NavigatorUtilities.WrapTag("v", "a<b&c");
        // The text is XML-escaped inside the tag, and unwrapping returns the tag name and the
        // unescaped text.
        Assert.Equal("<v>a&lt;b&amp;c</v>", xml);
        Assert.Equal(new List<string> { "v", "a<b&c" }, NavigatorUtilities.UnWrapTag(xml));
    }

    [Fact]
    public void AnglesParseAndFormat()
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // The expected values fit 36000 units per degree. 12.5 degrees gives 450000, and a bad
        // string gives the default of 5 degrees as 180000. The string 12~34'56.78'' gives 432000 +
        // 20400 + 567.8, truncated to 452967.
        Assert.Equal(450000, NavigatorUtilities.ParseAgreeValue("12.5", 0));
        Assert.Equal(-450000, NavigatorUtilities.ParseAgreeValue("-12.5", 0));
        Assert.Equal(180000, NavigatorUtilities.ParseAgreeValue("bad", 5));
        Assert.Equal(452967, NavigatorUtilities.ParseAgreeValue("12~34'56.78''", 0));
        // Seconds alone are accepted and may exceed 59: 60.98'' gives 609.8, truncated to 609.
        Assert.Equal(609, NavigatorUtilities.ParseAgreeValue("60.98''", 0));
        Assert.Equal(-450000, NavigatorUtilities.ParseAgreeValue(NavigatorUtilities.FormatAgree(-450000), 0));
        Assert.Equal("12~30'00''", NavigatorUtilities.FormatAgree(450000));
        Assert.Equal("-12~30'00''", NavigatorUtilities.FormatAgree(-450000));
        // Only whole seconds are printed, so -5 units shows as zero without a minus sign.
        Assert.Equal("0~00'00''", NavigatorUtilities.FormatAgree(-5));
    }

    [Fact]
    public void BitsAndHex()
    {
        // Only eight bits come back, so the bit of 0x1A5 above the low byte is dropped.
        BitArray bits = NavigatorUtilities.ByteToBitArray(0x1A5);
        Assert.Equal(new[] { true, false, true, false, false, true, false, true }, bits.Cast<bool>());
        Assert.Equal("0123AB", NavigatorUtilities.ByteArrayToString(new byte[] { 0x01, 0x23, 0xAB }));
        // Every byte gets two digits, so 12 03 and 01 23 give different strings.
        Assert.NotEqual(NavigatorUtilities.ByteArrayToString(new byte[] { 0x12, 0x03 }), NavigatorUtilities.ByteArrayToString(new byte[] { 0x01, 0x23 }));
        Assert.Equal("", NavigatorUtilities.ByteArrayToString(null));
    }

    [Fact]
    public void Geometry()
    {
        decimal length = NavigatorUtilities.SegmentLength(37.60m, 55.75m, 37.63m, 55.76m);
        Assert.Equal(NavigatorUtilities.SegmentLengthD(37.60, 55.75, 37.63, 55.76), (double)length, 9);
        Assert.InRange(length, 2.0m, 2.2m);
        NavigatorSegment segment = new NavigatorSegment(0, 0, 10, 0);
        // Past either end the distance runs to the nearer endpoint, 5 from both (-3,4) and (13,4);
        // between the ends it is the perpendicular 3.
        Assert.Equal(5m, NavigatorUtilities.DistancePointToSegment(new NavigatorPoint(-3, 4), segment));
        Assert.Equal(5m, NavigatorUtilities.DistancePointToSegment(new NavigatorPoint(13, 4), segment));
        Assert.Equal(3m, NavigatorUtilities.DistancePointToSegment(new NavigatorPoint(5, 3), segment));
        NavigatorPolygon square = new NavigatorPolygon(new List<NavigatorPoint> { new NavigatorPoint(0, 0), new NavigatorPoint(10, 0), new NavigatorPoint(10, 10), new NavigatorPoint(0, 10) });
        Assert.True(square.IsPointInner(new NavigatorPoint(5, 5)));
        Assert.False(square.IsPointInner(new NavigatorPoint(15, 5)));
        Assert.False(square.IsPointInner(new NavigatorPoint(5, -1)));
    }

    [Fact]
    public void LoggerWritesUntilDisabled()
    {
        StringWriter output = new StringWriter();
        TextWriterTraceListener listener = new TextWriterTraceListener(output);
        Trace.Listeners.Add(listener);
        try
        {
            // Entries reach Trace listeners with the prefix FuelHistory library.Error:, and none
            // are written while IsEnable is false.
            NavigatorLogger.AddError("logged-once");
            NavigatorLogger.IsEnable = false;
            NavigatorLogger.AddError("never-logged");
        }
        finally
        {
            // IsEnable is static, so it is restored here to keep other tests logging.
            NavigatorLogger.IsEnable = true;
            Trace.Listeners.Remove(listener);
        }
        Assert.Contains("FuelHistory library.Error: logged-once", output.ToString());
        Assert.DoesNotContain("never-logged", output.ToString());
    }

    [Fact]
    public void StatesDecode()
    {
        LineGuardZoneState[] lineStates = { LineGuardZoneState.Norma, LineGuardZoneState.Alarm, LineGuardZoneState.KZ, LineGuardZoneState.Break, LineGuardZoneState.Norma };
        for (uint value = 0; value < lineStates.Length; value++)
            Assert.Equal(lineStates[value], new SensorTypes() { FactValue = value }.StateType);

        DM2V2State[] dmStates = { DM2V2State.LowRotation, DM2V2State.Off, DM2V2State.KZ_Port2, DM2V2State.Break_Port2,
            DM2V2State.HighRotation, DM2V2State.Error, DM2V2State.KZ_Port2, DM2V2State.Break_Port2 };
        // Values 8 to 11 give KZ_Port1 and 12 to 15 Break_Port1 whatever their low bits, and 16
        // gives Error.
        for (uint value = 0; value <= 16; value++)
            Assert.Equal(value < 8 ? dmStates[value] : value < 12 ? DM2V2State.KZ_Port1 : value < 16 ? DM2V2State.Break_Port1 : DM2V2State.Error,
                new DM2V2ItemType() { FactValue = value }.StateType);

        // Every pair of states on D/INP2 (mask 12, shift 2) names its change code Before_Current.
        for (uint before = 0; before < 4; before++)
            for (uint current = 0; current < 4; current++)
            {
                // Bits outside mask 12 are set in both raw values, 1 before and 0x30 current, and
                // the decoded state must ignore them.
                LineGuardZoneValue value = new LineGuardZoneValue(12, 2, before << 2 | 1, current << 2 | 0x30, 0);
                Assert.Equal(current, value.CurrentValue);
                Assert.Equal(before == current ? LineGuardZoneChangeState.NoChange
                    : Enum.Parse<LineGuardZoneChangeState>((LineGuardZoneState)before + "_" + (LineGuardZoneState)current), value.ChangeCode);
            }
    }
}
