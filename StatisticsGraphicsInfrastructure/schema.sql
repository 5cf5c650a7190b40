-- Schema of the people-counter database (PostgreSQL); names follow the code and its mappings.
CREATE TABLE IF NOT EXISTS Shop (
  ID serial PRIMARY KEY,
  Name varchar(255) NOT NULL,
  LastCheckTime timestamp NOT NULL,
  LastSendTime timestamp NOT NULL
);
CREATE TABLE IF NOT EXISTS Entrance (
  ID serial PRIMARY KEY,
  Channel int NOT NULL,
  Name varchar(255),
  ShopID int NOT NULL REFERENCES Shop(ID)
);
CREATE TABLE IF NOT EXISTS Passage (
  ID serial PRIMARY KEY,
  Incoming int NOT NULL,
  Outgoing int NOT NULL,
  Time timestamp NOT NULL,
  EntranceID int NOT NULL REFERENCES Entrance(ID)
);
CREATE TABLE IF NOT EXISTS Heights (
  Id int PRIMARY KEY REFERENCES Passage(ID),
  I80_85 int NOT NULL,
  I86_90 int NOT NULL,
  I91_95 int NOT NULL,
  I96_100 int NOT NULL,
  I101_105 int NOT NULL,
  I106_110 int NOT NULL,
  I111_115 int NOT NULL,
  I116_120 int NOT NULL,
  I121_125 int NOT NULL,
  I126_130 int NOT NULL,
  I131_135 int NOT NULL,
  I136_140 int NOT NULL,
  I141_145 int NOT NULL,
  I146_150 int NOT NULL,
  I151_155 int NOT NULL,
  I156_160 int NOT NULL,
  I161_165 int NOT NULL,
  I166_170 int NOT NULL,
  I171_175 int NOT NULL,
  I176_180 int NOT NULL,
  I181_185 int NOT NULL,
  I186_190 int NOT NULL,
  I191_195 int NOT NULL,
  I196_200 int NOT NULL,
  I201_205 int NOT NULL,
  I206_210 int NOT NULL,
  I211_215 int NOT NULL,
  O80_85 int NOT NULL,
  O86_90 int NOT NULL,
  O91_95 int NOT NULL,
  O96_100 int NOT NULL,
  O101_105 int NOT NULL,
  O106_110 int NOT NULL,
  O111_115 int NOT NULL,
  O116_120 int NOT NULL,
  O121_125 int NOT NULL,
  O126_130 int NOT NULL,
  O131_135 int NOT NULL,
  O136_140 int NOT NULL,
  O141_145 int NOT NULL,
  O146_150 int NOT NULL,
  O151_155 int NOT NULL,
  O156_160 int NOT NULL,
  O161_165 int NOT NULL,
  O166_170 int NOT NULL,
  O171_175 int NOT NULL,
  O176_180 int NOT NULL,
  O181_185 int NOT NULL,
  O186_190 int NOT NULL,
  O191_195 int NOT NULL,
  O196_200 int NOT NULL,
  O201_205 int NOT NULL,
  O206_210 int NOT NULL,
  O211_215 int NOT NULL
);
CREATE TABLE IF NOT EXISTS Service (
  Id serial PRIMARY KEY,
  LastLoadTime timestamp
);
-- Membership tables of the web page (the ASP.NET provider tables the DbAccessProvider model describes).
CREATE TABLE IF NOT EXISTS Applications (
  ApplicationName varchar(235) NOT NULL,
  ApplicationId uuid PRIMARY KEY,
  Description varchar(256)
);
CREATE TABLE IF NOT EXISTS Users (
  ApplicationId uuid NOT NULL REFERENCES Applications(ApplicationId),
  UserId uuid PRIMARY KEY,
  UserName varchar(50) NOT NULL,
  IsAnonymous boolean NOT NULL,
  LastActivityDate timestamp NOT NULL
);
CREATE TABLE IF NOT EXISTS Memberships (
  ApplicationId uuid NOT NULL REFERENCES Applications(ApplicationId),
  UserId uuid PRIMARY KEY REFERENCES Users(UserId),
  Password varchar(128) NOT NULL,
  PasswordFormat int NOT NULL,
  PasswordSalt varchar(128) NOT NULL,
  Email varchar(256) NOT NULL,
  PasswordQuestion varchar(256),
  PasswordAnswer varchar(128),
  IsApproved boolean NOT NULL,
  IsLockedOut boolean NOT NULL,
  CreateDate timestamp NOT NULL,
  LastLoginDate timestamp NOT NULL,
  LastPasswordChangedDate timestamp NOT NULL,
  LastLockoutDate timestamp NOT NULL,
  FailedPasswordAttemptCount int NOT NULL,
  FailedPasswordAttemptWindowStart timestamp NOT NULL,
  FailedPasswordAnswerAttemptCount int NOT NULL,
  FailedPasswordAnswerAttemptWindowsStart timestamp NOT NULL,
  Comment varchar(256)
);
CREATE TABLE IF NOT EXISTS Roles (
  ApplicationId uuid NOT NULL REFERENCES Applications(ApplicationId),
  RoleId uuid PRIMARY KEY,
  RoleName varchar(256) NOT NULL,
  Description varchar(256)
);
CREATE TABLE IF NOT EXISTS UsersInRoles (
  UserId uuid NOT NULL REFERENCES Users(UserId),
  RoleId uuid NOT NULL REFERENCES Roles(RoleId),
  PRIMARY KEY (UserId, RoleId)
);
CREATE TABLE IF NOT EXISTS Profiles (
  UserId uuid PRIMARY KEY REFERENCES Users(UserId),
  PropertyNames text NOT NULL,
  PropertyValueStrings text NOT NULL,
  PropertyValueBinary bytea NOT NULL,
  LastUpdatedDate timestamp NOT NULL
);
-- The shops each user of the web page may see (an Administrator sees every shop).
CREATE TABLE IF NOT EXISTS UsersInShops (
  UserId uuid NOT NULL REFERENCES Users(UserId),
  ShopID int NOT NULL REFERENCES Shop(ID),
  PRIMARY KEY (UserId, ShopID)
);
