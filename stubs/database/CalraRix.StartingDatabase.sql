-- Stand-in for the commerce platform's starting database (the platform is a host that is not here):
-- only the tables and columns that the installer's own SQL touches, in GO-separated batches.
CREATE TABLE WebSite (
    Id uniqueidentifier NOT NULL DEFAULT newid() PRIMARY KEY,
    Name nvarchar(100) NOT NULL,
    DomainName nvarchar(max) NOT NULL DEFAULT ''
)
GO
INSERT INTO WebSite (Name) VALUES ('CalraRix')
GO
CREATE TABLE SystemSetting (
    Id uniqueidentifier NOT NULL DEFAULT newid() PRIMARY KEY,
    Name nvarchar(100) NOT NULL,
    Value nvarchar(max) NOT NULL
)
GO
CREATE TABLE AdminUserProfile (
    Id uniqueidentifier NOT NULL DEFAULT newid() PRIMARY KEY,
    UserName nvarchar(256) NOT NULL,
    Email nvarchar(256) NOT NULL,
    PasswordChangedOn datetime NULL,
    IsPasswordChangeRequired bit NOT NULL DEFAULT 1
)
GO
CREATE TABLE UserProfile (
    Id uniqueidentifier NOT NULL DEFAULT newid() PRIMARY KEY,
    UserName nvarchar(256) NOT NULL,
    Email nvarchar(256) NOT NULL,
    PasswordChangedOn datetime NULL
)
GO
CREATE TABLE Customer (
    Id uniqueidentifier NOT NULL DEFAULT newid() PRIMARY KEY,
    CustomerNumber nvarchar(50) NOT NULL,
    Email nvarchar(256) NOT NULL
)
GO
CREATE TABLE CustomerUserProfile (
    UserProfileId uniqueidentifier NOT NULL REFERENCES UserProfile (Id),
    CustomerId uniqueidentifier NOT NULL REFERENCES Customer (Id),
    PRIMARY KEY (UserProfileId, CustomerId)
)
GO
CREATE TABLE AspNetUsers (
    Id nvarchar(128) NOT NULL PRIMARY KEY,
    UserName nvarchar(256) NOT NULL,
    EmailConfirmed bit NOT NULL,
    PasswordHash nvarchar(max) NULL,
    SecurityStamp nvarchar(max) NULL,
    PhoneNumberConfirmed bit NOT NULL,
    TwoFactorEnabled bit NOT NULL,
    LockoutEnabled bit NOT NULL,
    AccessFailedCount int NOT NULL
)
GO
CREATE TABLE AspNetRoles (
    Id nvarchar(128) NOT NULL PRIMARY KEY,
    Name nvarchar(256) NOT NULL
)
GO
CREATE TABLE AspNetUserRoles (
    UserId nvarchar(128) NOT NULL REFERENCES AspNetUsers (Id),
    RoleId nvarchar(128) NOT NULL REFERENCES AspNetRoles (Id),
    PRIMARY KEY (UserId, RoleId)
)
GO
