-- Adds a user of the statistics web page with his password, his role (Administrator sees every shop;
-- empty: none) and the shops he may see (names separated by commas; empty: none). Run with psql:
--   psql ... -v name=NAME -v password=PASSWORD -v role=Administrator -v shops= -f add-user.sql
-- The password is kept as base64(SHA-256(salt + UTF-8 password)), the salt in base64 (see the README).
\set ON_ERROR_STOP on
INSERT INTO Applications (ApplicationName, ApplicationId) SELECT '/', gen_random_uuid() WHERE NOT EXISTS (SELECT 1 FROM Applications);
INSERT INTO Users (ApplicationId, UserId, UserName, IsAnonymous, LastActivityDate)
  SELECT ApplicationId, gen_random_uuid(), :'name', false, now() FROM Applications LIMIT 1;
INSERT INTO Memberships (ApplicationId, UserId, Password, PasswordFormat, PasswordSalt, Email, IsApproved, IsLockedOut, CreateDate, LastLoginDate,
    LastPasswordChangedDate, LastLockoutDate, FailedPasswordAttemptCount, FailedPasswordAttemptWindowStart, FailedPasswordAnswerAttemptCount, FailedPasswordAnswerAttemptWindowsStart)
  SELECT u.ApplicationId, u.UserId, encode(sha256(s.salt || convert_to(:'password', 'UTF8')), 'base64'), 1, encode(s.salt, 'base64'), '', true, false,
    now(), now(), now(), now(), 0, now(), 0, now()
  FROM Users u, (SELECT decode(md5(random()::text), 'hex') AS salt) s WHERE u.UserName = :'name';
INSERT INTO Roles (ApplicationId, RoleId, RoleName)
  SELECT ApplicationId, gen_random_uuid(), :'role' FROM Applications WHERE :'role' <> '' AND NOT EXISTS (SELECT 1 FROM Roles WHERE RoleName = :'role') LIMIT 1;
INSERT INTO UsersInRoles (UserId, RoleId) SELECT u.UserId, r.RoleId FROM Users u, Roles r WHERE u.UserName = :'name' AND r.RoleName = :'role';
INSERT INTO UsersInShops (UserId, ShopID) SELECT u.UserId, s.ID FROM Users u, Shop s WHERE u.UserName = :'name' AND s.Name = ANY (string_to_array(:'shops', ','));
