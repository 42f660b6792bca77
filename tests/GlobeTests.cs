/*
 * Checks how the Globe side is read, against SQLite databases that Databases.Connect builds with
 * extra SQL run over the seed data. It covers which engine sensor a car's port properties yield
 * and which port values come back. It also covers which groups, routes and zones a user may see,
 * and how zones attach to a record.
 */
using System;
using System.Linq;
using Navigator.Brivetia.Services.SensorFunctions;
using Xunit;

public class GlobeTests
{
    /// <summary>
    /// Gives car element 101 a second property row, under AppProperty 2, with the value D/INP2.
    /// </summary>
    private const string SecondPort = "INSERT INTO ValueElementProperty VALUES (9, 101, 2, 'D/INP2');";
    /// <summary>
    /// Changes row 1, which holds A101's first engine port D/INP1, to A/INP1.
    /// </summary>
    private const string AnalogPort1 = "UPDATE ValueElementProperty SET ValueElementProperty_Value = 'A/INP1' WHERE ValueElementProperty_ID = 1;";

    /// <summary>
    /// Garage lookup ignores case. A second D port alone keeps DM1, both ports with A/INP1 give
    /// DM2, and A/INP1 alone gives NONE. B202 is DM2V2 unless its row 3 is changed or removed, and
    /// an unknown garage gives NONE.
    /// </summary>
    [Theory]
    [InlineData("A101", "", EnineSensorType.DM1)]
    [InlineData("a101", "", EnineSensorType.DM1)]
    [InlineData("A101", SecondPort, EnineSensorType.DM1)]
    [InlineData("A101", SecondPort + AnalogPort1, EnineSensorType.DM2)]
    [InlineData("A101", AnalogPort1, EnineSensorType.NONE)]
    [InlineData("B202", "", EnineSensorType.DM2V2)]
    [InlineData("B202", "UPDATE ValueElementProperty SET ValueElementProperty_Value = 'A/INP1' WHERE ValueElementProperty_ID = 3;", EnineSensorType.NONE)]
    [InlineData("B202", "DELETE FROM ValueElementProperty WHERE ValueElementProperty_ID = 3;", EnineSensorType.NONE)]
    [InlineData("Z999", "", EnineSensorType.NONE)]
    public void EngineSensorTypeFollowsThePorts(string garageNumber, string globeSql, EnineSensorType expected)
    {
        Assert.Equal(expected, Databases.Connect(garageNumber, globeSql: globeSql).GetEngineSensorType());
    }

    [Fact]
    public void PortsAreTheCarsPropertyValues()
    {
        Assert.Equal("D/INP1", Databases.Connect("A101").GetSensorPort("PROPCAR.SENSOR.ENGINE.PORT.1"));
        // The two values come back in port order, and the lowercase b202 still finds the car.
        Assert.Equal(new[] { "D/INP1", "D/INP2" }, Databases.Connect("b202").GetDM2V2Ports());
    }

    [Fact]
    public void CarEnvironmentLoadsOnlyWhatTheUserMayAccess()
    {
        // A third zone on the route and a second group of the car, neither open to the operator.
        const string hidden = @"INSERT INTO Element VALUES (403, 'AREA.HIDDEN', 'Hidden', 'ELEMENT.AREA'), (202, 'GROUP.OTHER', 'Other', 'ELEMENT.GROUP');
            INSERT INTO ElementRelation VALUES (301, 403), (202, 101);
            INSERT INTO ""Group"" VALUES (2, 202);
            INSERT INTO Area VALUES (3, 403, NULL, NULL);
            INSERT INTO BorderPoint VALUES (10, 3, 2, 55.0, 37.0), (11, 3, 1, 56.0, 38.0);";
        SensorHistory history = Databases.Connect("A101", globeSql: hidden);

        // Group 202 and zone 403 are related to the car and the route but have no ElementAccess
        // row, so the operator sees one group with two zones and the user nobody sees no groups.
        CarEnvironment car = new CarEnvironment(history.GlobeDB, "A101", "operator");
        Assert.Equal(5001, car.SourceNumber);
        Assert.Equal("D/INP1", car.theProperties["PROPCAR.SENSOR.ENGINE.PORT.1"]);
        GroupEnvironment group = Assert.Single(car.theGroups);
        Assert.Equal(201, group.Element_ID);
        RouteEnvironment route = Assert.Single(group.theRoutes);
        Assert.Equal(new[] { "AREA.DEPOT", "AREA.FIELD" }, route.theAreas.Select(a => a.Code).OrderBy(c => c));
        Assert.Empty(new CarEnvironment(history.GlobeDB, "A101", "nobody").theGroups);

        AreaEnvironment field = route.theAreas.Single(a => a.Code == "AREA.FIELD");
        Assert.Equal(("Field", 10m, 3, 4), (field.Name, field.Width, field.Geometry, field.thePoints.Count));
        AreaEnvironment depot = route.theAreas.Single(a => a.Code == "AREA.DEPOT");
        Assert.Equal((200m, 1, 55.75m, 37.6m), (depot.Width, depot.Geometry, depot.thePoints[0].X, depot.thePoints[0].Y));
        // Built straight from the element id, the area is read without any access check. Its NULL
        // width and geometry come out as 10 and 1. Points follow BorderPoint_Order, so order 1 at
        // X 56 precedes order 2 at X 55 despite its higher id.
        AreaEnvironment hiddenArea = new AreaEnvironment(history.GlobeDB, 403);
        Assert.Equal((10m, 1), (hiddenArea.Width, hiddenArea.Geometry));
        Assert.Equal(new[] { 56.0m, 55.0m }, hiddenArea.thePoints.Select(p => p.X));
    }

    [Fact]
    public void EveryZoneHoldingThePointIsReported()
    {
        // A zone whose code holds the depot's code, on the same spot, comes first on the route.
        const string alike = @"INSERT INTO Element VALUES (400, 'AREA.DEPOT.GATE', 'Gate', 'ELEMENT.AREA');
            INSERT INTO ElementRelation VALUES (301, 400);
            INSERT INTO ElementAccess VALUES ('operator', 400);
            INSERT INTO Area VALUES (4, 400, 100, 1);
            INSERT INTO BorderPoint VALUES (12, 4, 1, 55.7500, 37.6000);";
        SensorHistory history = Databases.Connect("A101", globeSql: alike);

        // From equal to To still returns the 08:02 record, so both ends of the range are included.
        // Three copies of it make one period whose begin lists both zones, the gate included.
        SensorRecord record = history.GetSensorHistory(new DateTime(2026, 3, 2, 8, 2, 0), new DateTime(2026, 3, 2, 8, 2, 0)).Single();
        Assert.Equal(new[] { "AREA.DEPOT", "AREA.DEPOT.GATE" }, history.GetSensorStates(new[] { record, record, record }.ToList(), "D/INP1")
            .Single().FactBegin.Areas.Select(a => a.Code).OrderBy(c => c));
    }
}
