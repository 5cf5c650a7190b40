// Stand-in for the ASP.NET membership and role providers (System.Web.Providers, not served) whose
// tables the web page's database holds: a plain provider pair that reads Users, Memberships, Roles and
// UsersInRoles through Npgsql (connection string named by connectionStringName). A password is kept
// as base64(SHA-256(salt bytes + UTF-8 password bytes)) with the salt in base64. Only sign-in and role
// look-ups work; the other members are not supported.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;
using System.Web.Security;
using Npgsql;

namespace System.Web.Providers
{
    static class Tables
    {
        public static string ConnectionString(NameValueCollection config)
        {
            return ConfigurationManager.ConnectionStrings[config["connectionStringName"]].ConnectionString;
        }

        public static List<object[]> Read(string connectionString, string sql, params object[] values)
        {
            List<object[]> rows = new List<object[]>();
            using (NpgsqlConnection connection = new NpgsqlConnection(connectionString))
            using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
            {
                for (int i = 0; i < values.Length; i++)
                {
                    command.Parameters.AddWithValue("p" + i, values[i]);
                }
                connection.Open();
                using (NpgsqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        object[] row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row);
                    }
                }
            }
            return rows;
        }
    }

    public class DefaultMembershipProvider : MembershipProvider
    {
        string connectionString;

        public override void Initialize(string name, NameValueCollection config)
        {
            base.Initialize(name, config);
            connectionString = Tables.ConnectionString(config);
        }

        public override bool ValidateUser(string username, string password)
        {
            // The stub only reads. Unlike the System.Web.Providers provider, a wrong password here
            // counts no failed attempt and never locks the user out, no login time is written, and
            // neither query is filtered by ApplicationName.
            foreach (object[] row in Tables.Read(connectionString, "SELECT m.Password, m.PasswordSalt FROM Users u JOIN Memberships m ON m.UserId = u.UserId " +
                "WHERE u.UserName = @p0 AND m.IsApproved AND NOT m.IsLockedOut", username ?? ""))
            {
                if (Hash((string)row[1], password ?? "") == (string)row[0])
                {
                    return true;
                }
            }
            return false;
        }

        static string Hash(string salt, string password)
        {
            byte[] saltBytes = Convert.FromBase64String(salt);
            byte[] passwordBytes = Encoding.UTF8.GetBytes(password);
            byte[] all = new byte[saltBytes.Length + passwordBytes.Length];
            saltBytes.CopyTo(all, 0);
            passwordBytes.CopyTo(all, saltBytes.Length);
            using (SHA256 sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(all));
            }
        }

        public override string ApplicationName { get; set; }
        /// <summary>
        /// The stub returns fixed policy values whatever the config holds, where the library's
        /// provider reads them from its configuration attributes.
        /// </summary>
        public override bool EnablePasswordReset { get { return false; } }
        public override bool EnablePasswordRetrieval { get { return false; } }
        public override int MaxInvalidPasswordAttempts { get { return 5; } }
        public override int MinRequiredNonAlphanumericCharacters { get { return 0; } }
        public override int MinRequiredPasswordLength { get { return 1; } }
        public override int PasswordAttemptWindow { get { return 10; } }
        public override MembershipPasswordFormat PasswordFormat { get { return MembershipPasswordFormat.Hashed; } }
        public override string PasswordStrengthRegularExpression { get { return ""; } }
        public override bool RequiresQuestionAndAnswer { get { return false; } }
        public override bool RequiresUniqueEmail { get { return false; } }
        /// <summary>
        /// Every member below throws NotSupportedException, where the library's provider carries it
        /// out against its tables. The role provider's unsupported members do the same.
        /// </summary>
        public override bool ChangePassword(string username, string oldPassword, string newPassword) { throw new NotSupportedException(); }
        public override bool ChangePasswordQuestionAndAnswer(string username, string password, string newPasswordQuestion, string newPasswordAnswer) { throw new NotSupportedException(); }
        public override MembershipUser CreateUser(string username, string password, string email, string passwordQuestion, string passwordAnswer, bool isApproved, object providerUserKey, out MembershipCreateStatus status) { throw new NotSupportedException(); }
        public override bool DeleteUser(string username, bool deleteAllRelatedData) { throw new NotSupportedException(); }
        public override MembershipUserCollection FindUsersByEmail(string emailToMatch, int pageIndex, int pageSize, out int totalRecords) { throw new NotSupportedException(); }
        public override MembershipUserCollection FindUsersByName(string usernameToMatch, int pageIndex, int pageSize, out int totalRecords) { throw new NotSupportedException(); }
        public override MembershipUserCollection GetAllUsers(int pageIndex, int pageSize, out int totalRecords) { throw new NotSupportedException(); }
        public override int GetNumberOfUsersOnline() { throw new NotSupportedException(); }
        public override string GetPassword(string username, string answer) { throw new NotSupportedException(); }
        public override MembershipUser GetUser(string username, bool userIsOnline) { throw new NotSupportedException(); }
        public override MembershipUser GetUser(object providerUserKey, bool userIsOnline) { throw new NotSupportedException(); }
        public override string GetUserNameByEmail(string email) { throw new NotSupportedException(); }
        public override string ResetPassword(string username, string answer) { throw new NotSupportedException(); }
        public override bool UnlockUser(string userName) { throw new NotSupportedException(); }
        public override void UpdateUser(MembershipUser user) { throw new NotSupportedException(); }
    }

    public class DefaultRoleProvider : RoleProvider
    {
        string connectionString;

        public override void Initialize(string name, NameValueCollection config)
        {
            base.Initialize(name, config);
            connectionString = Tables.ConnectionString(config);
        }

        public override string[] GetRolesForUser(string username)
        {
            return Tables.Read(connectionString, "SELECT r.RoleName FROM Roles r JOIN UsersInRoles ur ON ur.RoleId = r.RoleId JOIN Users u ON u.UserId = ur.UserId " +
                "WHERE u.UserName = @p0 ORDER BY r.RoleName", username).ConvertAll(row => (string)row[0]).ToArray();
        }

        public override bool IsUserInRole(string username, string roleName)
        {
            return Array.IndexOf(GetRolesForUser(username), roleName) >= 0;
        }

        public override string ApplicationName { get; set; }
        public override void AddUsersToRoles(string[] usernames, string[] roleNames) { throw new NotSupportedException(); }
        public override void CreateRole(string roleName) { throw new NotSupportedException(); }
        public override bool DeleteRole(string roleName, bool throwOnPopulatedRole) { throw new NotSupportedException(); }
        public override string[] FindUsersInRole(string roleName, string usernameToMatch) { throw new NotSupportedException(); }
        public override string[] GetAllRoles() { throw new NotSupportedException(); }
        public override string[] GetUsersInRole(string roleName) { throw new NotSupportedException(); }
        public override void RemoveUsersFromRoles(string[] usernames, string[] roleNames) { throw new NotSupportedException(); }
        public override bool RoleExists(string roleName) { throw new NotSupportedException(); }
    }
}
