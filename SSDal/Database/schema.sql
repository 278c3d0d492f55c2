-- Schema and seed data of the shop's database (MariaDB).

CREATE TABLE UserSessions (
    UserId VARCHAR(50) NOT NULL,
    IpAddress VARCHAR(64) NOT NULL,
    LoginAs VARCHAR(20) NOT NULL,
    Token VARCHAR(200) NOT NULL,
    IsActive TINYINT NOT NULL DEFAULT 1,
    CreatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    PRIMARY KEY (UserId, IpAddress, LoginAs)
);
