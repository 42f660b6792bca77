-- Sample Globe data, loaded after src/Globe.sql: a DM1 car and a DM2V2 car in one group,
-- with a route over two zones, all open to the user 'operator'.
INSERT INTO Element (Element_ID, Element_Code, Element_Name, ElementType_Code) VALUES
    (101, 'CAR.A101', 'Truck A101', 'ELEMENT.CAR'),
    (102, 'CAR.B202', 'Truck B202', 'ELEMENT.CAR'),
    (201, 'GROUP.FLEET', 'Fleet', 'ELEMENT.GROUP'),
    (301, 'ROUTE.DEPOT-FIELD', 'Depot to field', 'ELEMENT.ROUTE'),
    (401, 'AREA.DEPOT', 'Depot', 'ELEMENT.AREA'),
    (402, 'AREA.FIELD', 'Field', 'ELEMENT.AREA');
INSERT INTO ElementRelation (Parent_ID, Child_ID) VALUES
    (201, 101), (201, 102), (201, 301), (301, 401), (301, 402);
INSERT INTO ElementAccess (User_Name, Element_ID) VALUES
    ('operator', 101), ('operator', 102), ('operator', 201), ('operator', 301), ('operator', 401), ('operator', 402);
INSERT INTO AppProperty (AppProperty_ID, AppProperty_Code) VALUES
    (1, 'PROPCAR.SENSOR.ENGINE.PORT.1'),
    (2, 'PROPCAR.SENSOR.ENGINE.PORT.2'),
    (3, 'PROPCAR.SENSOR.ENGINE.PORT.3.1'),
    (4, 'PROPCAR.SENSOR.ENGINE.PORT.3.2');
INSERT INTO ValueElementProperty (ValueElementProperty_ID, Element_ID, AppProperty_ID, ValueElementProperty_Value) VALUES
    (1, 101, 1, 'D/INP1'),
    (2, 102, 3, 'D/INP1'),
    (3, 102, 4, 'D/INP2');
INSERT INTO Car (Car_ID, Element_ID, Car_GarageNumber, Car_SourceNumber, Car_Marka, Car_RegCode, Car_SensorEngine, Car_SensorFuel) VALUES
    (1, 101, 'A101', 5001, 'KAMAZ', 'A101AA77', 1, NULL),
    (2, 102, 'B202', 5002, 'MAZ', 'B202BB77', 3, NULL);
INSERT INTO "Group" (Group_ID, Element_ID) VALUES (1, 201);
INSERT INTO Route (Route_ID, Element_ID) VALUES (1, 301);
-- The depot is a point zone 200 m across; the field a polygon. X is the latitude, Y the longitude.
INSERT INTO Area (Area_ID, Element_ID, Area_Width, Area_Geometry) VALUES
    (1, 401, 200, 1),
    (2, 402, NULL, 3);
INSERT INTO BorderPoint (BorderPoint_ID, Area_ID, BorderPoint_Order, BorderPoint_X, BorderPoint_Y) VALUES
    (1, 1, 1, 55.7500, 37.6000),
    (2, 2, 1, 55.7600, 37.6200),
    (3, 2, 2, 55.7600, 37.6300),
    (4, 2, 3, 55.7650, 37.6300),
    (5, 2, 4, 55.7650, 37.6200);
