-- Universal database (SQLite stand-in for the SQL Server database).
-- ViewSignalPeriod holds the rows of the view; times are text 'YYYY-MM-DD HH:MM:SS',
-- X is the longitude and Y the latitude in degrees.
CREATE TABLE Source (
    Source_ID INTEGER PRIMARY KEY,
    Source_SerialNumber INTEGER NOT NULL
);
CREATE TABLE ViewSignalPeriod (
    SourceID INTEGER NOT NULL REFERENCES Source(Source_ID),
    PositionTime TEXT NOT NULL,
    EventTime TEXT,
    BeforeSignal INTEGER NOT NULL,
    CurrentSignal INTEGER NOT NULL,
    AfterSignal INTEGER NOT NULL,
    SnapShot_ID INTEGER NOT NULL,
    SnapShot_GUID TEXT,
    Speed INTEGER NOT NULL,
    X NUMERIC NOT NULL,
    Y NUMERIC NOT NULL
);
