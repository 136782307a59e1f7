INSERT INTO dbo."Controllers" ("Site","Controller","PollDelay","UniqueKey","PackedAddress","QtyTimezones") VALUES (1,2,0,'11111111-0000-0000-0000-000000000001',1002,1);
INSERT INTO dbo."Subcontrollers" ("Site","Controller","Subcontroller","UniqueKey","DistributionMask") VALUES (1,2,0,'11111111-0000-0000-0000-000000000002',0);
INSERT INTO dbo."Doors" ("Site","SSP","DoorID","DistributionMask","UniqueKey","Description") VALUES (1,2,3,0,'11111111-0000-0000-0000-000000000003','Front door');
INSERT INTO dbo."TimeSchedules" ("TimeSchedule","TimeScheduleSet","Description") VALUES (1,1,'Always');
INSERT INTO dbo."Personnel" ("UserID","LastName","FirstName","PersonnelType","UniqueKey") VALUES (10,'Doe','Jane',0,'22222222-0000-0000-0000-000000000010');
INSERT INTO dbo."Personnel" ("UserID","LastName","FirstName","PersonnelType","UniqueKey") VALUES (11,'Roe','Rick',0,'22222222-0000-0000-0000-000000000011');
INSERT INTO dbo."Keycards" ("KeycardID","TenantID","KeyNumber","UserID","Cardtype","UniqueKey") VALUES (20,0,1234,10,1,'33333333-0000-0000-0000-000000000020');
INSERT INTO dbo."Keycards" ("KeycardID","TenantID","KeyNumber","UserID","Cardtype","UniqueKey") VALUES (21,0,5678,11,1,'33333333-0000-0000-0000-000000000021');
INSERT INTO dbo."AccessLevelDescriptions" ("Site","SSP","SSPAccessLevel","Description","AccessLevelID","UniqueKey") VALUES (1,2,5,'Staff',500,'44444444-0000-0000-0000-000000000500');
INSERT INTO dbo."AccessLevels" ("AccessLevelID","DoorID","TimeSchedule") VALUES (500,3,1);
INSERT INTO dbo."PersonnelAccessLevels" ("KeycardID","Site","SSP","AccessLevel","TenantID","PrecisionAccess") VALUES (20,1,2,500,0,false);
INSERT INTO dbo."Groups" ("GroupID","GroupName","UniqueKey") VALUES (7,'Staff group','55555555-0000-0000-0000-000000000007');
INSERT INTO dbo."AccessLevelGroup" ("GroupID","Site","SSP","SSPAccessLevel","SrcSystem","AccessLevelID") VALUES (7,1,2,5,0,500);
INSERT INTO dbo."PersonnelGroupAccessLevels" ("GroupID","KeyCardID","DateAdded") VALUES (7,20,LOCALTIMESTAMP);
INSERT INTO dbo."EventGroups" ("Group") VALUES (1);
INSERT INTO dbo."EventDescriptions" ("EventTypeIndex","TransactionDescription","Group","SubGroup","LOG","Display","RTN","Alarm") VALUES (1,'Access Granted',1,0,true,true,false,false),(2,'Door Forced Open',1,0,true,true,false,true),(3,'Controller Online',1,0,true,true,false,false);
INSERT INTO dbo."Transactions" ("EventDateTime","Site","Controller","Subcontroller","RDR_PTNumber","EventTypeIndex","TenantID","AntipassbackZone","DistributionMask","ElevatorID","Display","SrcSystem","HdwAddr","HdwUniqueKey","UserID","KeyNumber","PointType","PackedAddress")
VALUES (LOCALTIMESTAMP - interval '30 minutes',1,2,0,0,1,0,0,0,0,true,0,'1.2.3','11111111-0000-0000-0000-000000000003',10,1234,9,1002),
       (LOCALTIMESTAMP - interval '20 minutes',1,2,0,0,2,0,0,0,0,true,0,'1.2.3','11111111-0000-0000-0000-000000000003',NULL,NULL,9,1002),
       (LOCALTIMESTAMP - interval '10 minutes',1,2,0,0,3,0,0,0,0,true,0,'1.2','11111111-0000-0000-0000-000000000001',NULL,NULL,0,1002);
INSERT INTO dbo."DRARAVANOperatorTenants" ("OperatorProfileName","OperatorTenant") VALUES ('Tenant 0',0);
INSERT INTO dbo."DRARAVANOperatorSSPs" ("OperatorProfileName","OperatorSSP") VALUES ('Tenant 0',2);
INSERT INTO dbo."Transactions" ("EventDateTime","Site","Controller","Subcontroller","RDR_PTNumber","EventTypeIndex","TenantID","AntipassbackZone","DistributionMask","ElevatorID","Display","SrcSystem","HdwAddr","HdwUniqueKey","PointType","PackedAddress")
SELECT LOCALTIMESTAMP - interval '5 minutes',1,2,0,0,3,0,0,0,0,true,0,'1.2.0',k::uuid,0,p FROM (VALUES ('11111111-0000-0000-0000-000000000002',1002),
       ('66666666-0000-0000-0000-000000000001',1002),('66666666-0000-0000-0000-000000000002',1002),('66666666-0000-0000-0000-000000000003',1002),
       ('66666666-0000-0000-0000-000000000004',1002),('66666666-0000-0000-0000-000000000005',1002),(NULL,2001)) AS v(k,p);
