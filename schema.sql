-- Schema of the audit log retention database (MariaDB), with the stored procedures that SqlServerAuditLogDao calls.
CREATE TABLE IF NOT EXISTS Processes (
  IdProcess INT AUTO_INCREMENT PRIMARY KEY,
  ProcessType CHAR(1) NOT NULL, -- A: audit data backup, C: clean data
  Site VARCHAR(100) NOT NULL,
  ExecutionDate DATETIME(6) NOT NULL,
  Status CHAR(1) NOT NULL,
  Message TEXT,
  ExportedToOLAP BOOLEAN NOT NULL
);

CREATE TABLE IF NOT EXISTS Sites (
  SiteId VARCHAR(36) PRIMARY KEY,
  SiteName VARCHAR(250)
);

CREATE TABLE IF NOT EXISTS Items (
  ItemId VARCHAR(36) PRIMARY KEY,
  SiteId VARCHAR(36),
  ItemName VARCHAR(100)
);

CREATE TABLE IF NOT EXISTS Users (
  UserId INT,
  SiteId VARCHAR(36),
  LoginName VARCHAR(50),
  Name VARCHAR(100),
  PRIMARY KEY (UserId, SiteId)
);

CREATE TABLE IF NOT EXISTS AuditData (
  IdAuditData INT AUTO_INCREMENT PRIMARY KEY,
  SiteId VARCHAR(36),
  ItemId VARCHAR(36),
  ItemType INT,
  UserId INT,
  MachineName VARCHAR(128),
  MachineIp VARCHAR(20),
  DocLocation VARCHAR(260),
  LocationType VARCHAR(15),
  Occurred DATETIME(6),
  Event VARCHAR(15),
  EventName VARCHAR(128),
  EventSource VARCHAR(12),
  SourceName VARCHAR(256),
  EventData TEXT,
  IdProcess INT
);

DELIMITER //

-- Inserts a process and returns its id and the execution date of the same site's last successful process of that type.
CREATE OR REPLACE PROCEDURE spBeginProcess(IN ProcessType CHAR(1), OUT IdProcess INT, IN Site VARCHAR(100), IN ExecutionDate DATETIME(6),
  IN Status CHAR(1), IN Message TEXT, IN ExportedToOLAP BOOLEAN, OUT LastExecutionDate DATETIME(6))
BEGIN
  SELECT MAX(p.ExecutionDate) INTO LastExecutionDate FROM Processes p
    WHERE p.ProcessType = ProcessType AND p.Site = Site AND p.Status = 'S';
  INSERT INTO Processes (ProcessType, Site, ExecutionDate, Status, Message, ExportedToOLAP)
    VALUES (ProcessType, Site, ExecutionDate, Status, Message, ExportedToOLAP);
  SET IdProcess = LAST_INSERT_ID();
END //

CREATE OR REPLACE PROCEDURE spBeginProcessAuditData(OUT IdProcess INT, IN Site VARCHAR(100), IN ExecutionDate DATETIME(6),
  IN Status CHAR(1), IN Message TEXT, IN ExportedToOLAP BOOLEAN, OUT LastExecutionDate DATETIME(6))
BEGIN
  CALL spBeginProcess('A', IdProcess, Site, ExecutionDate, Status, Message, ExportedToOLAP, LastExecutionDate);
END //

CREATE OR REPLACE PROCEDURE spBeginProcessCleanData(OUT IdProcess INT, IN Site VARCHAR(100), IN ExecutionDate DATETIME(6),
  IN Status CHAR(1), IN Message TEXT, IN ExportedToOLAP BOOLEAN, OUT LastExecutionDate DATETIME(6))
BEGIN
  CALL spBeginProcess('C', IdProcess, Site, ExecutionDate, Status, Message, ExportedToOLAP, LastExecutionDate);
END //

CREATE OR REPLACE PROCEDURE spCompleteProcessAuditData(IN IdProcess INT, IN Status CHAR(1), IN Message TEXT)
BEGIN
  UPDATE Processes p SET p.Status = Status, p.Message = Message WHERE p.IdProcess = IdProcess;
END //

CREATE OR REPLACE PROCEDURE spCompleteProcessCleanData(IN IdProcess INT, IN Status CHAR(1), IN Message TEXT)
BEGIN
  CALL spCompleteProcessAuditData(IdProcess, Status, Message);
END //

-- spiSite, spiItem and spiUser are called once per audit entry: a key stored before is kept.
CREATE OR REPLACE PROCEDURE spiSite(IN SiteId VARCHAR(36), IN SiteName VARCHAR(250))
BEGIN
  INSERT IGNORE INTO Sites (SiteId, SiteName) VALUES (SiteId, SiteName);
END //

CREATE OR REPLACE PROCEDURE spiItem(IN ItemId VARCHAR(36), IN SiteId VARCHAR(36), IN ItemName VARCHAR(100))
BEGIN
  INSERT IGNORE INTO Items (ItemId, SiteId, ItemName) VALUES (ItemId, SiteId, ItemName);
END //

CREATE OR REPLACE PROCEDURE spiUser(IN UserId INT, IN SiteId VARCHAR(36), IN LoginName VARCHAR(50), IN Name VARCHAR(100))
BEGIN
  INSERT IGNORE INTO Users (UserId, SiteId, LoginName, Name) VALUES (UserId, SiteId, LoginName, Name);
END //

CREATE OR REPLACE PROCEDURE spiAuditData(IN SiteId VARCHAR(36), IN ItemId VARCHAR(36), IN ItemType INT, IN UserId INT,
  IN MachineName VARCHAR(128), IN MachineIp VARCHAR(20), IN DocLocation VARCHAR(260), IN LocationType VARCHAR(15),
  IN Occurred DATETIME(6), IN Event VARCHAR(15), IN EventName VARCHAR(128), IN EventSource VARCHAR(12),
  IN SourceName VARCHAR(256), IN EventData TEXT, IN IdProcess INT)
BEGIN
  INSERT INTO AuditData (SiteId, ItemId, ItemType, UserId, MachineName, MachineIp, DocLocation, LocationType, Occurred,
    Event, EventName, EventSource, SourceName, EventData, IdProcess)
  VALUES (SiteId, ItemId, ItemType, UserId, MachineName, MachineIp, DocLocation, LocationType, Occurred,
    Event, EventName, EventSource, SourceName, EventData, IdProcess);
END //

CREATE OR REPLACE PROCEDURE spCleanData()
BEGIN
  DELETE FROM AuditData;
END //

DELIMITER ;
