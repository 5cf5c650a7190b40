// Stand-in for SQL Server, which cannot run here: an NHibernate driver over Npgsql that rewrites the
// T-SQL date functions of each command (datepart, dateadd, datediff; SQL Server's date 0 is
// 1900-01-01 and datepart(dw) counts Sunday as 1) into PostgreSQL before it runs.
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using NHibernate.Driver;

namespace SqlServerDates
{
    public class NpgsqlTSqlDriver : NpgsqlDriver
    {
        static readonly string[] Functions = { "datepart", "dateadd", "datediff" };

        public override void AdjustCommand(DbCommand command)
        {
            base.AdjustCommand(command);
            command.CommandText = Translate(command.CommandText);
        }

        public static string Translate(string sql)
        {
            StringBuilder result = new StringBuilder();
            int i = 0;
            while (i < sql.Length)
            {
                string function = FunctionAt(sql, i);
                if (function == null)
                {
                    result.Append(sql[i++]);
                    continue;
                }
                int close;
                List<string> args = Arguments(sql, sql.IndexOf('(', i), out close);
                for (int a = 1; a < args.Count; a++)
                    args[a] = args[a].Trim() == "0" ? "timestamp '1900-01-01'" : Translate(args[a]);
                result.Append(Render(function, args[0].Trim().ToLowerInvariant(), args));
                i = close + 1;
            }
            return result.ToString();
        }

        static string Render(string function, string unit, List<string> args)
        {
            if (function == "datepart")
                return unit == "dw" ? "(CAST(date_part('dow', " + args[1] + ") AS int) + 1)" : "CAST(date_part('" + unit + "', " + args[1] + ") AS int)";
            if (function == "dateadd")
                return "(" + args[2] + " + (" + args[1] + ") * interval '" + (unit == "quarter" ? "3 month" : "1 " + unit) + "')";
            if (unit == "day")
                return "(CAST(" + args[2] + " AS date) - CAST(" + args[1] + " AS date))";
            if (unit == "year")
                return "(date_part('year', " + args[2] + ") - date_part('year', " + args[1] + "))";
            // Any unit other than day, year or month gets four per year here. So week is counted
            // from date_part('week'), not, as SQL Server does, from the Sunday boundaries crossed.
            int perYear = unit == "month" ? 12 : 4;
            return "((date_part('year', " + args[2] + ") - date_part('year', " + args[1] + ")) * " + perYear
                + " + date_part('" + unit + "', " + args[2] + ") - date_part('" + unit + "', " + args[1] + "))";
        }

        /// <summary>
        /// The function whose call starts at i, or null.
        /// </summary>
        static string FunctionAt(string sql, int i)
        {
            if (i > 0 && (char.IsLetterOrDigit(sql[i - 1]) || sql[i - 1] == '_'))
                return null;
            foreach (string function in Functions)
            {
                if (string.Compare(sql, i, function, 0, function.Length, true) != 0)
                    continue;
                int next = i + function.Length;
                while (next < sql.Length && sql[next] == ' ')
                    next++;
                if (next < sql.Length && sql[next] == '(')
                    return function;
            }
            return null;
        }

        /// <summary>
        /// The comma-separated arguments between the parenthesis at open and its match.
        /// </summary>
        static List<string> Arguments(string sql, int open, out int close)
        {
            List<string> args = new List<string>();
            int depth = 0, start = open + 1;
            bool quoted = false;
            for (close = open + 1; ; close++)
            {
                char c = sql[close];
                if (c == '\'')
                    quoted = !quoted;
                else if (quoted)
                    continue;
                else if (c == '(')
                    depth++;
                else if (c == ')' && depth-- == 0)
                    break;
                else if (c == ',' && depth == 0)
                {
                    args.Add(sql.Substring(start, close - start));
                    start = close + 1;
                }
            }
            args.Add(sql.Substring(start, close - start));
            return args;
        }
    }
}
