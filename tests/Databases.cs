using System;
using System.IO;
using Microsoft.Data.Sqlite;
using Navigator.Brivetia.Services.SensorFunctions;
using Xunit;

/// <summary>
/// Makes SQLite files from the shipped schema and the example's sample data, plus a test's own
/// statements, and connects a SensorHistory to them as a caller would.
/// </summary>
internal static class Databases
{
    public static SensorHistory Connect(string garageNumber, string userName = "operator", string globeSql = "", string universalSql = "")
    {
        SensorHistory history = new SensorHistory(garageNumber, userName);
        Assert.True(history.ConnectToDataBases(
            Create(Read("Globe.sql") + Read("globe-sample.sql") + globeSql),
            Create(Read("Universal.sql") + Read("universal-sample.sql") + universalSql)));
        return history;
    }

    private static string Read(string name)
    {
        return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, name));
    }

    private static string Create(string sql)
    {
        string connection = "Data Source=" + Path.Combine(AppContext.BaseDirectory, Guid.NewGuid().ToString("N") + ".db");
        using (SqliteConnection db = new SqliteConnection(connection + ";Pooling=False"))
        {
            db.Open();
            SqliteCommand command = db.CreateCommand();
            command.CommandText = sql;
            command.ExecuteNonQuery();
        }
        return connection;
    }
}
