/*
 * Reads one car's engine-sensor history from the command line and prints it. It connects both
 * databases, asks which engine sensor the car has, reads the records between the two dates and
 * splits them into state periods. It then prints each period and the seconds spent in every state.
 * ConnectToDataBases must succeed before the other history calls, which throw otherwise.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Navigator.Brivetia.Services.SensorFunctions;

// Arguments: Globe connection string, Universal connection string, garage number, user name, From, To.
if (args.Length < 6)
{
    Console.WriteLine("usage: Example <globe connection> <universal connection> <garage number> <user> <from> <to>");
    return 1;
}
SensorHistory history = new SensorHistory(args[2], args[3]);
if (!history.ConnectToDataBases(args[0], args[1]))
{
    Console.WriteLine("Cannot connect to the databases.");
    return 1;
}
EnineSensorType sensorType = history.GetEngineSensorType();
// Both dates parse with the invariant culture, so a string such as 2026-03-02 08:00 reads the same
// on any machine; an unparsable date throws here.
List<SensorRecord> records = history.GetSensorHistory(DateTime.Parse(args[4], CultureInfo.InvariantCulture), DateTime.Parse(args[5], CultureInfo.InvariantCulture));
Console.WriteLine("Sensor: " + sensorType + ", records: " + records.Count);

void Print(BaseSensorItemType item, object state) =>
    Console.WriteLine(string.Join("  ", state, item.FactValue, item.FactBegin.DateTimeFact, item.FactEnd.DateTimeFact, item.FactDuration + " s",
        item.FullWay + " km", "max " + item.MaxSpeed, "avg " + item.AverageSpeed, string.Join(",", item.FactBegin.Areas.Select(a => a.Code))));

if (sensorType == EnineSensorType.DM1 || sensorType == EnineSensorType.DM2)
{
    // DM1 takes the port stored under the first engine-port property and DM2 the one under the
    // second; both are then decoded by the same GetSensorStates call.
    string port = history.GetSensorPort(sensorType == EnineSensorType.DM1 ? "PROPCAR.SENSOR.ENGINE.PORT.1" : "PROPCAR.SENSOR.ENGINE.PORT.2");
    List<SensorTypes> states = history.GetSensorStates(records, port);
    states.ForEach(s => Print(s, s.StateType));
    foreach (LineGuardZoneState state in Enum.GetValues<LineGuardZoneState>())
        Console.WriteLine(state + ": " + history.GetSensorStateDuration(states, state) + " s");
}
else if (sensorType == EnineSensorType.DM2V2)
{
    // The two returned values go in as the first and second port, in the order GetDM2V2Ports gives
    // them.
    string[] ports = history.GetDM2V2Ports();
    List<DM2V2ItemType> states = history.GetDM2V2SensorStates(records, ports[0], ports[1]);
    states.ForEach(s => Print(s, s.StateType));
    foreach (DM2V2State state in Enum.GetValues<DM2V2State>())
        Console.WriteLine(state + ": " + history.GetDM2V2StateDuration(states, state) + " s");
}
else
{
    Console.WriteLine("The car has no engine sensor.");
}
return 0;
