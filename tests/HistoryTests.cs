/*
 * Exercises SensorHistory on the seeded databases over the hour from 08:00. It checks the need to
 * connect first, how records are chosen and ordered, and how port values are cut into periods for
 * one-port and two-port sensors. It also checks the plane coordinate conversion. Expected periods,
 * distances and speeds derive from the seed rows, so editing those rows means editing these
 * numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Navigator.Brivetia.Library.Calculator;
using Navigator.Brivetia.Services.SensorFunctions;
using Xunit;

public class HistoryTests
{
    private static readonly DateTime From = new DateTime(2026, 3, 2, 8, 0, 0);

    private static List<SensorRecord> Records(SensorHistory history)
    {
        return history.GetSensorHistory(From, From.AddHours(1));
    }

    [Fact]
    public void ConnectingIsNeededFirst()
    {
        SensorHistory history = new SensorHistory("A101", "operator");
        // Before connecting, the calls throw exactly System.Exception, as Assert.Throws rejects
        // derived types; a null connection string makes the connect call return false instead of
        // throwing.
        Assert.Throws<Exception>(() => history.GetEngineSensorType());
        Assert.Throws<Exception>(() => history.GetSensorHistory(From, From));
        Assert.False(history.ConnectToDataBases(null, null));
    }

    [Fact]
    public void HistoryReadsTheCarsSourceInTheTimeRange()
    {
        // Filtered by PositionTime, ordered by EventTime: the row with no event time comes first.
        const string extra = @"INSERT INTO ViewSignalPeriod VALUES
            (1, '2026-03-02 08:03:30', '2026-03-02 08:02:30', 5, 6, 7, 150, 'late', 3, 37.7, 55.8),
            (1, '2026-03-02 08:02:45', NULL, 0, 0, 0, 151, 'no-time', 0, 37.7, 55.8),
            (1, '2026-03-02 07:59:59', '2026-03-02 08:02:10', 0, 0, 0, 152, 'early', 0, 37.7, 55.8);";
        SensorHistory history = Databases.Connect("A101", universalSql: extra);

        // The window 08:02 to 08:04 keeps late by its 08:03:30 position time and drops early,
        // whose position time is 07:59:59 though its event time lies inside. Sorting by event time
        // puts late, at 08:02:30, between snap-1-02 and snap-1-03, and the NULL event time becomes
        // 1900-01-01 and sorts first.
        List<SensorRecord> records = history.GetSensorHistory(From.AddMinutes(2), From.AddMinutes(4));
        Assert.Equal(new[] { "no-time", "snap-1-02", "late", "snap-1-03", "snap-1-04" }, records.Select(r => r.SnapShot_GUID));
        Assert.Equal(new DateTime(1900, 1, 1), records[0].EventTime);
        SensorRecord late = records[2];
        Assert.Equal((150, new DateTime(2026, 3, 2, 8, 2, 30), 3, 37.7m, 55.8m), (late.SnapShot_ID, late.EventTime, late.Speed, late.X, late.Y));
        // The three signal columns come back unsigned, in the order before, current, after.
        Assert.Equal((5u, 6u, 7u), (late.BeforeSignal, late.CurrentSignal, late.AfterSignal));

        // Records are picked by the car's source number, so a source with no rows gives an empty
        // list rather than an error.
        Assert.Empty(Databases.Connect("A101", globeSql: "UPDATE Car SET Car_SourceNumber = 7777;").GetSensorHistory(From, From.AddHours(1)));
    }

    [Fact]
    public void SensorStatesSplitWhereThePortChanges()
    {
        SensorHistory history = Databases.Connect("A101");
        List<SensorRecord> records = Records(history);
        List<SensorTypes> states = history.GetSensorStates(records, "D/INP1");

        // The last record, alone in its state, makes a period of its own.
        Assert.Equal(new[] { LineGuardZoneState.Norma, LineGuardZoneState.Alarm, LineGuardZoneState.Break, LineGuardZoneState.Norma, LineGuardZoneState.KZ, LineGuardZoneState.Norma },
            states.Select(s => s.StateType));
        Assert.Equal(new uint[] { 0, 1, 3, 0, 2, 0 }, states.Select(s => s.FactValue));
        Assert.Equal(new[] { 0, 2, 6, 8, 10, 12 }, states.Select(s => s.FactBegin.DateTimeFact.Minute));
        Assert.Equal(new[] { 180, 300, 180, 180, 180, 60 }, states.Select(s => s.FactDuration));
        Assert.Equal(new[] { "AREA.DEPOT", "", "AREA.FIELD", "", "AREA.DEPOT", "AREA.DEPOT" }, states.Select(s => string.Join(",", s.FactBegin.Areas.Select(a => a.Code))));
        Assert.Equal(new[] { "AREA.DEPOT", "AREA.FIELD", "AREA.FIELD", "", "AREA.DEPOT", "AREA.DEPOT" }, states.Select(s => string.Join(",", s.FactEnd.Areas.Select(a => a.Code))));
        Assert.Equal((new DateTime(2026, 3, 2, 8, 12, 0), DateTime.MinValue), (states[4].FactEnd.DateTimeFact, states[5].FactEnd.DateTimeFact));

        // The first period runs from the first record to the third; the second takes records 3 to 6.
        Assert.Equal(decimal.Round(NavigatorUtilities.SegmentLength(37.6000m, 55.7500m, 37.6005m, 55.7502m), 3), states[0].FullWay);
        // 0.038 is the spherical length between the first and third record positions, rounded to
        // three places in SegmentLength's unit.
        Assert.Equal(0.038m, states[0].FullWay);
        Assert.Equal((55.50m, 46.25m), (states[1].MaxSpeed, states[1].AverageSpeed));

        // A single record makes no period, while a port that no record distinguishes reads as
        // Norma throughout and yields one period.
        Assert.Empty(history.GetSensorStates(records.Take(1).ToList(), "D/INP1"));
        SensorTypes unlisted = Assert.Single(history.GetSensorStates(records, "X/INP9"));
        Assert.Equal(LineGuardZoneState.Norma, unlisted.StateType);

        // Durations add per state: Norma is 180 + 180 + 60 = 420 seconds and KZ is its single 180.
        Assert.Equal(420, history.GetSensorStateDuration(states, LineGuardZoneState.Norma));
        Assert.Equal(180, history.GetSensorStateDuration(states, LineGuardZoneState.KZ));
    }

    [Fact]
    public void DM2V2StatesCombineBothPorts()
    {
        SensorHistory history = Databases.Connect("B202");
        string[] ports = history.GetDM2V2Ports();
        List<DM2V2ItemType> states = history.GetDM2V2SensorStates(Records(history), ports[0], ports[1]);

        Assert.Equal(new[] { DM2V2State.Off, DM2V2State.LowRotation, DM2V2State.HighRotation, DM2V2State.KZ_Port1, DM2V2State.LowRotation, DM2V2State.Off },
            states.Select(s => s.StateType));
        Assert.Equal(new[] { 180, 180, 240, 180, 180, 120 }, states.Select(s => s.FactDuration));
        Assert.Equal(0.038m, states[0].FullWay);
        Assert.Equal((55.50m, 30.83m), (states[2].MaxSpeed, states[2].AverageSpeed));
        Assert.Equal(new[] { "AREA.DEPOT", "", "AREA.FIELD", "", "AREA.DEPOT", "AREA.DEPOT" }, states.Select(s => string.Join(",", s.FactEnd.Areas.Select(a => a.Code))));
        // LowRotation adds its two periods, 180 + 180 = 360, and a state that never occurs gives
        // 0.
        Assert.Equal(360, history.GetDM2V2StateDuration(states, DM2V2State.LowRotation));
        Assert.Equal(0, history.GetDM2V2StateDuration(states, DM2V2State.Error));
    }

    [Fact]
    public void PlaneCoordinatesKeepDistances()
    {
        CoordinateProcessor processor = new CoordinateProcessor();
        // On the central meridian of zone 7 the easting is the zone's false easting.
        Assert.Equal(7500000m, processor.AngularToPlainGOST(new AngularPoint(39m, 55.75m)).Y);
        PlainPoint a = processor.AngularToPlainGOST(new AngularPoint(37.60m, 55.75m));
        PlainPoint b = processor.AngularToPlainGOST(new AngularPoint(37.63m, 55.76m));
        Assert.InRange(a.X, 6180000m, 6190000m);
        decimal plane = NavigatorUtilities.DistancePointToPoint(new NavigatorPoint(a.X, a.Y), new NavigatorPoint(b.X, b.Y));
        decimal sphere = NavigatorUtilities.SegmentLength(37.60m, 55.75m, 37.63m, 55.76m) * 1000;
        // The plane distance in metres must match the spherical length, converted from kilometres,
        // within 0.5 percent.
        Assert.True(NavigatorUtilities.ComapareDecimal(plane, sphere, 0.005m), plane + " m against " + sphere + " m");
    }
}
