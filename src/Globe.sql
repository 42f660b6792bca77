-- Globe database (SQLite stand-in for the SQL Server database).
-- Dates are stored as text 'YYYY-MM-DD HH:MM:SS'; border points keep X as the latitude and Y as the longitude.
CREATE TABLE Element (
    Element_ID INTEGER PRIMARY KEY,
    Element_Code TEXT,
    Element_Name TEXT,
    ElementType_Code TEXT NOT NULL -- ELEMENT.CAR, ELEMENT.GROUP, ELEMENT.ROUTE, ELEMENT.AREA
);
CREATE TABLE ElementRelation (
    Parent_ID INTEGER NOT NULL REFERENCES Element(Element_ID),
    Child_ID INTEGER NOT NULL REFERENCES Element(Element_ID),
    PRIMARY KEY (Parent_ID, Child_ID)
);
CREATE TABLE ElementAccess (
    User_Name TEXT NOT NULL,
    Element_ID INTEGER NOT NULL REFERENCES Element(Element_ID),
    PRIMARY KEY (User_Name, Element_ID)
);
CREATE TABLE AppProperty (
    AppProperty_ID INTEGER PRIMARY KEY,
    AppProperty_Code TEXT NOT NULL
);
CREATE TABLE ValueElementProperty (
    ValueElementProperty_ID INTEGER PRIMARY KEY,
    Element_ID INTEGER NOT NULL REFERENCES Element(Element_ID),
    AppProperty_ID INTEGER NOT NULL REFERENCES AppProperty(AppProperty_ID),
    ValueElementProperty_Value TEXT
);
CREATE TABLE Car (
    Car_ID INTEGER PRIMARY KEY,
    Element_ID INTEGER NOT NULL REFERENCES Element(Element_ID),
    Car_GarageNumber TEXT,
    Car_SourceNumber INTEGER,
    Car_Marka TEXT,
    Car_RegCode TEXT,
    Car_SensorEngine INTEGER,
    Car_SensorFuel INTEGER
);
CREATE TABLE "Group" (
    Group_ID INTEGER PRIMARY KEY,
    Element_ID INTEGER NOT NULL REFERENCES Element(Element_ID)
);
CREATE TABLE Route (
    Route_ID INTEGER PRIMARY KEY,
    Element_ID INTEGER NOT NULL REFERENCES Element(Element_ID)
);
CREATE TABLE Area (
    Area_ID INTEGER PRIMARY KEY,
    Element_ID INTEGER NOT NULL REFERENCES Element(Element_ID),
    Area_Width NUMERIC, -- metres
    Area_Geometry INTEGER -- 1 point, 2 line, 3 polygon
);
CREATE TABLE BorderPoint (
    BorderPoint_ID INTEGER PRIMARY KEY,
    Area_ID INTEGER NOT NULL REFERENCES Area(Area_ID),
    BorderPoint_Order INTEGER NOT NULL,
    BorderPoint_X NUMERIC,
    BorderPoint_Y NUMERIC
);
