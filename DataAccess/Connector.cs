using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;

namespace DataAccess
{
    public class Score
    {
        public string Name { set; get; }
        public long Value { set; get; }
    }

    public static class Connector
    {
        /// <summary>
        /// Read from the environment first. Tests overwrite this field to point at their own
        /// server.
        /// </summary>
        public static string connexionString = Environment.GetEnvironmentVariable("SCORES_CONNEXION_STRING") ?? @"Data Source = SQL5034.SmarterASP.NET; Initial Catalog = <database>;User Id = <user>; Password = <password>";
        
        /// <summary>
        /// Add a score to the db.
        /// </summary>
        /// <param name="name">The name of the player.</param>
        /// <param name="value">The score.</param>
        /// <returns>True when the score is added or does not need to be added, false if it is not added.</returns>
        public static bool AddScore(string name, long value)
        {
            // Any failure, including the preliminary read, is rethrown wrapped with the French
            // message. A read failure therefore arrives doubly wrapped.
            try
            {
                // The top 100 are read to decide whether the value is worth storing.
                var temp = GetScores(100).ToList();
                if (temp != null && (temp.Count <= 100 || !temp.All(x => x.Value > value)))
                {
                    var count = 0;
                    using (var con = new SqlConnection(connexionString))
                    {
                        con.Open();
                        var sql = "insert into scores(name,value) values(@param1, @param2)";
                        using (var cmd = new SqlCommand(sql, con))
                        {
                            // Values go through parameters, so names containing quotes are stored
                            // as typed.
                            cmd.Parameters.Add("@param1", System.Data.SqlDbType.VarChar).Value = name;
                            cmd.Parameters.Add("@param2", System.Data.SqlDbType.BigInt, 50).Value = value;
                            cmd.CommandType = System.Data.CommandType.Text;
                            count = cmd.ExecuteNonQuery();
                        }
                    }
                    // False only when the insert affected no row.
                    return count > 0;
                }
                else
                    return true;
            }
            catch (Exception ex)
            {
                throw new Exception("Une erreur est survenue durant la sauvegarde du score. Pour plus de détails, consultez l'exception interne.", ex);
            }
        }

        /// <summary>
        /// Gets at most <paramref name="count"/> <see cref="Score"/> from the db.
        /// </summary>
        /// <param name="count">The count of scores to retrieve.</param>
        /// <returns>At most <paramref name="count"/> scores.</returns>
        public static IEnumerable<Score> GetScores(int count = 100)
        {
            var results = new List<Score>();

            try
            {
                using (var con = new SqlConnection(connexionString))
                {
                    con.Open();
                    // count is an int, so only digits reach the SQL text. A count of 0 gives an
                    // empty result.
                    using (var cmd = new SqlCommand($"SELECT DISTINCT TOP {count} * FROM scores ORDER BY value DESC", con))
                    {
                        using (var reader = cmd.ExecuteReader())
                        {
                            while(reader.Read())
                            {
                                // Columns are read by position: name at 1 and value at 2. The
                                // table must keep that column order.
                                results.Add(new Score { Name = reader.GetString(1), Value = reader.GetInt64(2) });
                            }
                        }
                    }
                }
                return results;
            }
            catch (Exception ex)
            {
                throw new Exception("Une erreur est survenue durant la récupération des scores. Pour plus de détails, consultez l'exception interne.", ex);
            }
        }

        /// <summary>
        /// Gets the best score of a player corresponding to the name <paramref name="name"/>.
        /// </summary>
        /// <param name="name">The name to retrieve the best score.</param>
        /// <returns>The bestscore, or null if there is none.</returns>
        public static Score GetBestScore(string name)
        {
            try
            {
                using (var con = new SqlConnection(connexionString))
                {
                    con.Open();
                    using (var cmd = new SqlCommand("SELECT DISTINCT * FROM scores WHERE name = @name ORDER BY value DESC", con))
                    {
                        // A null name is sent as an empty string.
                        cmd.Parameters.Add("@name", System.Data.SqlDbType.VarChar).Value = name ?? string.Empty;
                        using (var reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // Rows are sorted by value descending, so the first row is the
                                // player's best. No row gives null.
                                return new Score { Name = reader.GetString(1), Value = reader.GetInt64(2) };
                            }
                        }
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                throw new Exception("Une erreur est survenue durant la récupération des scores. Pour plus de détails, consultez l'exception interne.", ex);
            }
        }
    }
}
