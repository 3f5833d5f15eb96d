-- The tables that the point report reads, with the columns that its queries use.
CREATE TABLE IF NOT EXISTS membergroup (
    MemberGroupID INT NOT NULL PRIMARY KEY,
    MemberGroupName VARCHAR(100) NOT NULL,
    Deleted TINYINT NOT NULL DEFAULT 0
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE IF NOT EXISTS members (
    MemberID INT NOT NULL PRIMARY KEY,
    MemberGroupID INT NOT NULL,
    MemberCode VARCHAR(50) NOT NULL,
    MemberFirstName VARCHAR(100) NULL,
    MemberLastName VARCHAR(100) NULL,
    Activated TINYINT NOT NULL DEFAULT 1,
    Deleted TINYINT NOT NULL DEFAULT 0
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE IF NOT EXISTS rewardpointsummary (
    MemberID INT NOT NULL PRIMARY KEY,
    TotalPoint DECIMAL(18, 2) NOT NULL DEFAULT 0,
    UpdateDate DATETIME NULL
) DEFAULT CHARSET = utf8mb4;
