-- One door of each door vendor for the sample site: an Engage site with a gateway and its door, an
-- Isonas door, an AXIS controller with its door and an ASSA door service router with its door. Their
-- commands go out on the vendors' MQTT queues (engage-system, isonas-system, axis-system):
--   psql "host=127.0.0.1 dbname=DRARAVAN user=flex password=flex" -f sample-site-doors.sql
-- Rows that exist stay as they are.
INSERT INTO dbo."Engage.Sites" ("SiteNumber", "SiteKey", "SiteName", "SiteReference", "UniqueKey")
VALUES (1, 'sample', 'Sample Engage Site', 'a1000000-0000-4000-8000-000000002001', 'a1000000-0000-4000-8000-000000002001')
ON CONFLICT DO NOTHING;
-- The gateway's device reference is its key: the firmware route finds the gateway by it.
INSERT INTO dbo."Engage.Gateway" ("Site", "ID", "Name", "Description", "DaylightSavings", host_protocol, ssh_enable, interface_id, interface_enable,
    addressing_method, keep_alive_time, "SiteReference", "DeviceReference", "UniqueKey")
VALUES (1, 1, 'Sample Gateway', 'Sample Gateway', false, 0, false, 0, false, 0, 0,
    'a1000000-0000-4000-8000-000000002001', 'a1000000-0000-4000-8000-000000002101', 'a1000000-0000-4000-8000-000000002101')
ON CONFLICT DO NOTHING;
INSERT INTO dbo."Engage.Door" ("UniqueKey", "Site", "GatewayID", "DeviceID", "DoorId", "Description", "Name", "SecLevel", "TimeScheduleSet", "ExtendedMode",
    "MaxStrike", first_man_in, batt_fail_state, blink_int_led_locked, privacy_rapid_blink, "DaylightSavings", wifi_alert_enable, wifi_alert_selection,
    dpos_enable, reader_sensitivity, beeper_enable, hid_enable, casi_enable, ge4001_enable, ge4002_enable, awid_enable, mifare_uid_enable, mifare_enable,
    mifare_plus_enable, mifare_noc_enable, iclass_uid_enable, iclass_uid40bit_enable, "iclass_64bitCSN_enable", "SiteReference", "GatewayReference",
    "DeviceReference", "DatabaseUnsorted", "Wifi")
VALUES ('a1000000-0000-4000-8000-000000002201', 1, 1, 1, 1, 'Engage Door', 'Engage Door', 0, 1, 0,
    3, false, 0, false, false, false, 0, 0,
    false, 0, true, true, false, false, false, false, false, false,
    false, false, false, false, 0, 'a1000000-0000-4000-8000-000000002001', 'a1000000-0000-4000-8000-000000002101',
    'a1000000-0000-4000-8000-000000002201', false, false)
ON CONFLICT DO NOTHING;
INSERT INTO dbo."Isonas.Controller" ("Site", "ID", "Description", "Name", strike_time, ip_packet_timeout, "TimeScheduleSet", "UniqueKey")
VALUES (1, 1, 'Isonas Door', 'Isonas Door', 5, 0, 1, 'a1000000-0000-4000-8000-000000002301')
ON CONFLICT DO NOTHING;
INSERT INTO dbo."Axis.Controller" ("UniqueKey", "Name", "Description", "Address", "ID", "TimeScheduleSet", "PanelType")
VALUES ('a1000000-0000-4000-8000-000000002401', 'Axis Controller', 'Axis Controller', '127.0.0.1', 1, 1, 1)
ON CONFLICT DO NOTHING;
INSERT INTO dbo."Axis.Doors" ("UniqueKey", "Name", "Description", "Controller", "ID")
VALUES ('a1000000-0000-4000-8000-000000002501', 'Axis Door', 'Axis Door', 'a1000000-0000-4000-8000-000000002401', 1)
ON CONFLICT DO NOTHING;
-- The router and its access point are numbered by the database.
INSERT INTO dbo."DSR.DSR" ("Description", "Status", "Version", "UniqueKey")
SELECT 'Sample Door Service Router', 0, '1.0', 'a1000000-0000-4000-8000-000000002601'
WHERE NOT EXISTS (SELECT 1 FROM dbo."DSR.DSR" WHERE "UniqueKey" = 'a1000000-0000-4000-8000-000000002601');
INSERT INTO dbo."DSR.AccessPoint" ("DSRID", "Description", "Confirmed", "UniqueKey")
SELECT "ID", 'Assa Door', 1, 'a1000000-0000-4000-8000-000000002701' FROM dbo."DSR.DSR" WHERE "UniqueKey" = 'a1000000-0000-4000-8000-000000002601'
AND NOT EXISTS (SELECT 1 FROM dbo."DSR.AccessPoint" WHERE "UniqueKey" = 'a1000000-0000-4000-8000-000000002701');
