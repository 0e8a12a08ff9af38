// Stand-in for OracleDB of SolaUtils, the maker's database library, which no registry serves.
// It runs the site's Oracle SQL on MariaDB in Oracle mode (through MySqlConnector) and itself
// translates only what MariaDB lacks: a DATE plus or minus a number of days, to_char of a number
// with one argument, to_date(text, format), and Oracle bind variables (:name).
using System;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace SolaUtils
{
    public class OracleDB : IDisposable
    {
        private MySqlConnection conn;
        private MySqlTransaction tran;

        public OracleDB(string connectionString)
        {
            conn = new MySqlConnection(connectionString);
            conn.Open();
            using (MySqlCommand cmd = new MySqlCommand("SET SESSION sql_mode='ORACLE,EMPTY_STRING_IS_NULL'", conn))
                cmd.ExecuteNonQuery();
        }

        public DataTable RunSqlGetDataTable(string sql)
        {
            DataTable dt = new DataTable();
            using (MySqlCommand cmd = new MySqlCommand(Translate(sql), conn, tran))
            using (MySqlDataReader reader = cmd.ExecuteReader())
            {
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    string name = reader.GetName(i);
                    while (dt.Columns.Contains(name))
                        name += "_" + i;
                    dt.Columns.Add(name, reader.GetFieldType(i));
                }
                object[] values = new object[reader.FieldCount];
                while (reader.Read())
                {
                    reader.GetValues(values);
                    dt.Rows.Add(values);
                }
            }
            return dt;
        }

        public int RunSql(string sql)
        {
            using (MySqlCommand cmd = new MySqlCommand(Translate(sql), conn, tran))
                return cmd.ExecuteNonQuery();
        }

        /// <summary>Runs SQL whose values are Oracle bind variables (:name), bound in order of appearance.</summary>
        public int RunSql(string sql, params object[] values)
        {
            int i = 0;
            using (MySqlCommand cmd = new MySqlCommand(Translate(BindVariable.Replace(sql, m => "@p" + i++)), conn, tran))
            {
                for (int j = 0; j < values.Length; j++)
                    cmd.Parameters.AddWithValue("@p" + j, values[j]);
                return cmd.ExecuteNonQuery();
            }
        }

        public void BeginTransaction()
        {
            tran = conn.BeginTransaction();
        }

        public void Commit()
        {
            if (tran != null) tran.Commit();
            tran = null;
        }

        public void RollBack()
        {
            if (tran != null) tran.Rollback();
            tran = null;
        }

        public void Dispose()
        {
            if (tran != null) tran.Dispose();
            tran = null;
            conn.Dispose();
        }

        // A date column or sysdate plus or minus whole days: Oracle's DATE arithmetic.
        private static readonly Regex DateDays = new Regex(@"\b(sysdate|\w+_time)\s*([+-])\s*(\d+)\b", RegexOptions.IgnoreCase);
        private static readonly Regex BindVariable = new Regex(@"(?<![\w:']):[A-Za-z]\w*");
        private static readonly Regex ToCharStart = new Regex(@"\bto_char\s*\(", RegexOptions.IgnoreCase);
        private static readonly Regex ToDate = new Regex(@"\bto_date\s*\(\s*('(?:[^']|'')*')\s*,\s*'([^']*)'\s*\)", RegexOptions.IgnoreCase);

        public static string Translate(string sql)
        {
            sql = DateDays.Replace(sql, m => "(" + m.Groups[1].Value + " " + m.Groups[2].Value + " INTERVAL " + m.Groups[3].Value + " DAY)");
            sql = ToDate.Replace(sql, m => "str_to_date(" + m.Groups[1].Value + ",'" + DateFormat(m.Groups[2].Value) + "')");
            return NumberToChar(sql);
        }

        private static string DateFormat(string oracle)
        {
            return oracle.ToLower().Replace("yyyy", "%Y").Replace("hh24", "%H").Replace("mm", "%m")
                .Replace("dd", "%d").Replace("mi", "%i").Replace("ss", "%s");
        }

        // to_char(x) with one argument gives Oracle's text for a number: no trailing zeros and
        // no zero before the point (0.5 is ".5").
        private static string NumberToChar(string sql)
        {
            StringBuilder sb = new StringBuilder();
            int pos = 0;
            Match m;
            while ((m = ToCharStart.Match(sql, pos)).Success)
            {
                int open = m.Index + m.Length, depth = 1, i = open;
                bool comma = false, quoted = false;
                for (; i < sql.Length && depth > 0; i++)
                {
                    char c = sql[i];
                    if (c == '\'') quoted = !quoted;
                    else if (quoted) continue;
                    else if (c == '(') depth++;
                    else if (c == ')') depth--;
                    else if (c == ',' && depth == 1) comma = true;
                }
                string inner = NumberToChar(sql.Substring(open, i - 1 - open));
                sb.Append(sql, pos, m.Index - pos);
                if (comma)
                    sb.Append(m.Value).Append(inner).Append(')');
                else
                    sb.Append("regexp_replace(cast(").Append(inner).Append(" as char),'^(-?)0[.]','\\\\1.')");
                pos = i;
            }
            return sb.Append(sql, pos, sql.Length - pos).ToString();
        }
    }
}
