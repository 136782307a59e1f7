-- Sample site of the DRARAVAN driver stand-in, as a DRARAVAN Fusion installation holds it: site 1 with
-- one controller (doors, an elevator, readers, inputs, outputs), time schedules, card formats and an
-- access level. The site's driver runs on the machine named by the variable host:
--   psql "host=127.0.0.1 dbname=DRARAVAN user=flex password=flex" -v host="$(hostname)" -f sample-site.sql
-- Rows that exist stay as they are.
INSERT INTO dbo."SiteDrivers" ("Site", "SiteName", "SiteDescription", "LocalPort", "SiteLocation", "SiteEnabled", "Controllers", "Subcontrollers", "SiteSpare1", "SiteSpare2", "UniqueKey")
VALUES (1, 'Sample Site', 'DRARAVAN Fusion sample site', 3001, :'host', true, 1, 1, 0, 0, 'a1000000-0000-4000-8000-000000000001')
ON CONFLICT DO NOTHING;
INSERT INTO dbo."Sites" ("Station", "Site", "SiteName", "SiteDescription", "SiteLocation", "SitePort", "LocalPort")
VALUES (1, 1, 'Sample Site', 'DRARAVAN Fusion sample site', :'host', 3001, 3001)
ON CONFLICT DO NOTHING;
INSERT INTO dbo."Channels" ("Site", "Channel", "ChannelType", "Description")
VALUES (1, 1, 1, 'Panel network')
ON CONFLICT DO NOTHING;
INSERT INTO dbo."Controllers" ("Site", "Controller", "Description", "PollDelay", "ControllerType", "ChannelID", "QtyTimezones", "UniqueKey")
SELECT 1, 1, 'Main Controller', 100, 1, "ChannelID", 1, 'a1000000-0000-4000-8000-000000000101'::uuid FROM dbo."Channels" WHERE "Site" = 1 AND "Channel" = 1
ON CONFLICT DO NOTHING;
INSERT INTO dbo."Subcontrollers" ("Site", "Controller", "Subcontroller", "Description", "Model", "UniqueKey")
VALUES (1, 1, 1, 'Door Module 1', 84, 'a1000000-0000-4000-8000-000000000201')
ON CONFLICT DO NOTHING;
INSERT INTO dbo."Doors" ("Site", "SSP", "DoorID", "Elevator", "Name", "Description", "DistributionMask", "DefaultMode", "OfflineMode", "UniqueKey")
VALUES (1, 1, 1, false, 'Front Door', 'Front Door', 255, 3, 3, 'a1000000-0000-4000-8000-000000000301'),
       (1, 1, 2, false, 'Back Door', 'Back Door', 255, 3, 3, 'a1000000-0000-4000-8000-000000000302'),
       (1, 1, 3, true, 'Elevator 1', 'Elevator 1', 255, 3, 3, 'a1000000-0000-4000-8000-000000000303')
ON CONFLICT DO NOTHING;
INSERT INTO dbo."Readers" ("Site", "Controller", "Subcontroller", "ReaderNumber", "PointType", "Description", "DistributionMask", "DoorID", "CardFormat", "UniqueKey")
VALUES (1, 1, 1, 1, 0, 'Front Door Reader', 255, 1, 1, 'a1000000-0000-4000-8000-000000000401'),
       (1, 1, 1, 2, 0, 'Back Door Reader', 255, 2, 1, 'a1000000-0000-4000-8000-000000000402')
ON CONFLICT DO NOTHING;
INSERT INTO dbo."InputPoints" ("Site", "Controller", "Subcontroller", "PointNumber", "PointType", "Description", "DistributionMask", "Sensitivity", "HoldTime", "LogSpec", "EntryDelay", "ExitDelay", "UniqueKey")
VALUES (1, 1, 1, 1, 0, 'Front Door Contact', 255, 0, 0, 0, 0, 0, 'a1000000-0000-4000-8000-000000000501'),
       (1, 1, 1, 2, 0, 'Lobby Motion Sensor', 255, 0, 0, 0, 0, 0, 'a1000000-0000-4000-8000-000000000502')
ON CONFLICT DO NOTHING;
INSERT INTO dbo."OutputPoints" ("Site", "Controller", "Subcontroller", "PointNumber", "PointType", "Description", "DistributionMask", "Mode", "PulseRate", "UniqueKey")
VALUES (1, 1, 1, 1, 0, 'Front Door Strike', 255, 0, 0, 'a1000000-0000-4000-8000-000000000601'),
       (1, 1, 1, 2, 0, 'Lobby Siren', 255, 0, 0, 'a1000000-0000-4000-8000-000000000602')
ON CONFLICT DO NOTHING;
INSERT INTO dbo."Floor" ("Site", "SSP", "Floor", "Name", "Description", "UniqueKey")
VALUES (1, 1, 1, 'Lobby', 'Lobby', 'a1000000-0000-4000-8000-000000000701'),
       (1, 1, 2, 'Floor 2', 'Floor 2', 'a1000000-0000-4000-8000-000000000702')
ON CONFLICT DO NOTHING;
INSERT INTO dbo."TimeScheduleSet" ("TimeScheduleSet", "SetDescription", "UniqueKey")
VALUES (1, 'Sample Site schedules', 'a1000000-0000-4000-8000-000000000801')
ON CONFLICT DO NOTHING;
INSERT INTO dbo."TimeSchedules" ("TimeSchedule", "TimeScheduleSet", "Description", "Mode", "UniqueKey")
VALUES (1, 1, 'Always', 1, 'a1000000-0000-4000-8000-000000000811'),
       (2, 1, 'Business Hours', 0, 'a1000000-0000-4000-8000-000000000812')
ON CONFLICT DO NOTHING;
INSERT INTO dbo."TimeScheduleIntervals" ("TimeScheduleSet", "TimeSchedule", "Interval", "BeginMPM", "EndMPM", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "UniqueKey")
VALUES (1, 2, 1, 480, 1080, true, true, true, true, true, 'a1000000-0000-4000-8000-000000000821')
ON CONFLICT DO NOTHING;
INSERT INTO dbo."CardFormats" ("CardFormatID", "Description", "FacilityCode", "FunctionID", "FCLen", "FCLoc", "CHLen", "CHLoc", "BitsorMinDigits", "PELenorMaxDigits", "POLen", "POLoc", "UniqueKey", "UseAsDefault")
VALUES (1, '26 Bit Wiegand', 1, 1, 8, 1, 16, 9, 26, 13, 13, 13, 'a1000000-0000-4000-8000-000000000901', 1),
       (2, '37 Bit H10304', 1, 1, 16, 1, 19, 17, 37, 18, 18, 18, 'a1000000-0000-4000-8000-000000000902', 0)
ON CONFLICT DO NOTHING;
INSERT INTO dbo."AccessLevelDescriptions" ("Site", "SSP", "SSPAccessLevel", "Description", "AccessLevelID", "UniqueKey")
VALUES (1, 1, 1, 'All Doors', 1, 'a1000000-0000-4000-8000-000000001001')
ON CONFLICT DO NOTHING;
INSERT INTO dbo."AccessLevels" ("AccessLevelID", "DoorID", "TimeSchedule", "Elevator", "UniqueKey")
VALUES (1, 1, 1, false, 'a1000000-0000-4000-8000-000000001011'),
       (1, 2, 2, false, 'a1000000-0000-4000-8000-000000001012'),
       (1, 3, 1, true, 'a1000000-0000-4000-8000-000000001013')
ON CONFLICT DO NOTHING;
-- The event types of the stand-in's events (its commands, downloads) and of the README's alarm.
INSERT INTO dbo."EventDescriptions" ("EventTypeIndex", "TransactionDescription", "Group", "SubGroup", "LOG", "Display", "RTN", "Alarm", "Priority")
VALUES (10, 'Operator command', 0, 0, true, true, false, false, 0),
       (8, 'Download', 0, 0, true, true, false, false, 0),
       (20, 'Door forced open', 0, 0, true, true, true, true, 1)
ON CONFLICT DO NOTHING;
-- The elevator vendors' lists that a credential profile names: ThyssenKrupp floors and a floor group,
-- KONE call types and a floor group, a Schindler interface (on this machine) and its master group.
INSERT INTO dbo."TKE.Floors" ("FloorNo", "FloorName", "HasRear", "UniqueKey")
VALUES (1, 'Lobby', 1, 'a1000000-0000-4000-8000-000000001201'),
       (2, 'Floor 2', 0, 'a1000000-0000-4000-8000-000000001202')
ON CONFLICT DO NOTHING;
INSERT INTO dbo."TKE.FloorGroups" ("Id", "Name", "UniqueKey")
VALUES (1, 'All floors', 'a1000000-0000-4000-8000-000000001211')
ON CONFLICT DO NOTHING;
INSERT INTO dbo."Kone.CallTypes" ("Id", "Description", "UniqueKey")
VALUES (1, 'Normal call', 'a1000000-0000-4000-8000-000000001221'),
       (2, 'Freight', 'a1000000-0000-4000-8000-000000001222')
ON CONFLICT DO NOTHING;
INSERT INTO dbo."Kone.FloorGroups" ("Id", "Name", "DefaultTZ", "UniqueKey")
VALUES (1, 'All floors', 1, 'a1000000-0000-4000-8000-000000001231')
ON CONFLICT DO NOTHING;
INSERT INTO dbo."Schindler.Settings" ("InterfaceID", "Name", "IPAddress", "Port", "DefaultMasterGroup", "RetrySeconds", "MaxAckSeconds", "ImAliveSeconds")
VALUES (1, 'Schindler interface', '127.0.0.1', 6050, 1, 30, 10, 60)
ON CONFLICT DO NOTHING;
INSERT INTO dbo."Schindler.MasterGroup" ("GroupName", "InterfaceId")
SELECT 'Staff', 1 WHERE NOT EXISTS (SELECT FROM dbo."Schindler.MasterGroup" WHERE "InterfaceId" = 1);
