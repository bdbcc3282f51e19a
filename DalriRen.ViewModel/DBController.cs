/*
 * Keeps a local SQLite database file under the user's local application data folder and stamps it
 * with the app version. Initialize must run before the other calls, because it creates the ten
 * tables when the file is missing. When the stored version differs from Constants.AppVersion, it
 * drops and recreates all ten tables, which discards their rows. The generic insert, update and
 * delete helpers build SQL from table names and dictionary keys. Every operation opens its own
 * connection through GetConnection and disposes it.
 */
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DalriRen.Common.Helpers;

namespace DalriRen.ViewModel
{
public class DBController
{

    /// <summary>
    /// Resolves to LocalApplicationData\DalriRen\fvpndb.db, and is shared by every connection this
    /// class opens.
    /// </summary>
    static readonly string dbPath = Path.Combine(
    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
    "DalriRen", "fvpndb.db"
);


    /// <summary>
    /// A null version, from an empty or missing application_configuration table or any query
    /// failure, compares unequal to the app version and so triggers the rebuild.
    /// </summary>
    public static void Initialize()
    {
        if (File.Exists(dbPath))
        {
            string appVersion = Constants.AppVersion.ToString();
            string dbVersion = GetCurrentDbVersion();

            if (dbVersion != appVersion)
            {
                Console.WriteLine("Version mismatch. Recreating database...");
                using (var conn = GetConnection())
                using (var cmd = conn.CreateCommand())
                {
                    // All ten tables, application_configuration included, are dropped so the
                    // version inserted afterwards is the only row.
                    cmd.CommandText = @"
                        DROP TABLE IF EXISTS categories;
                        DROP TABLE IF EXISTS servers;
                        DROP TABLE IF EXISTS proxies;
                        DROP TABLE IF EXISTS st_domains;
                        DROP TABLE IF EXISTS application_configuration;
                        DROP TABLE IF EXISTS user;
                        DROP TABLE IF EXISTS product;
                        DROP TABLE IF EXISTS wireguard_data;
                        DROP TABLE IF EXISTS enabled_protocols;
                        DROP TABLE IF EXISTS available_protocols;
                        ";
                    cmd.ExecuteNonQuery();
                }

                CreateTables();
                // This runs after CreateTables because the version row needs
                // application_configuration to exist.
                InsertAppVersion(appVersion);
            }
            else
            {
                Console.WriteLine("Database exists and version matches.");
            }
        }
        else
        {
            // Creates an empty file for SQLite to open. File.Create throws if the DalriRen folder
            // under LocalApplicationData does not exist.
            using (var fs = File.Create(dbPath))
            {

            }

            CreateTables();
            InsertAppVersion(Constants.AppVersion.ToString());
            Console.WriteLine("Database created and tables initialized.");
        }
    }


    static string GetCurrentDbVersion()
    {
        try
        {
            var conn = GetConnection();
            var cmd = new SqliteCommand("SELECT version FROM application_configuration LIMIT 1", conn);
            // LIMIT 1 without ORDER BY returns an arbitrary row; the rebuild path leaves exactly
            // one. On an empty table ExecuteScalar returns null, so the method returns null.
            var result = cmd.ExecuteScalar();
            conn.Close();
            conn.Dispose();
            return result?.ToString();
        }
        catch (Exception)
        {
            return null;
        }
    }

    static void InsertAppVersion(string version)
    {
        using (var conn = GetConnection())
        using (var cmd = new SqliteCommand("INSERT INTO application_configuration (version) VALUES (@version)", conn))
        {
            cmd.Parameters.AddWithValue("@version", version);
            cmd.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// The connection is returned already open, and the caller must dispose it.
    /// </summary>
    static SqliteConnection GetConnection()
    {
        var conn = new SqliteConnection("Data Source=" + dbPath);
        conn.Open();
        return conn;
    }



    /// <summary>
    /// IF NOT EXISTS makes a rerun harmless. The servers table has no primary key, so repeated
    /// inserts can create rows with the same id, and UpdateServer then changes all of them.
    /// </summary>
    static void CreateTables()
    {   
        using (var conn = GetConnection())
        using (var cmd = new SqliteCommand
        {
            Connection = conn,
            CommandText = @"
                CREATE TABLE IF NOT EXISTS categories (
                    id INTEGER PRIMARY KEY,
                    title TEXT
                );

                CREATE TABLE IF NOT EXISTS servers (
                    id INTEGER,
                    cat_id INTEGER,
                    continent TEXT,
                    country TEXT,
                    state TEXT,
                    city TEXT,
                    name TEXT,
                    server_name TEXT,
                    dns TEXT,
                    iso TEXT,
                    lt TEXT,
                    lg TEXT,
                    ip TEXT,
                    address TEXT,
                    port INTEGER,
                    protocol TEXT,
                    ipsec TEXT,
                    remote_id TEXT,
                    is_trial INTEGER,
                    active INTEGER,
                    flag TEXT,
                    is_favourited INTEGER,
                    country_sort INTEGER,
                    connection_count INTEGER,
                    is_fav TEXT,
                    wg_key TEXT,
                    enable INTEGER,
                    connected_epoch INTEGER DEFAULT 0
                );

                CREATE TABLE IF NOT EXISTS proxies (
                    id INTEGER PRIMARY KEY AUTOINCREMENT,
                    domain TEXT,
                    status INTEGER
                );

                CREATE TABLE IF NOT EXISTS st_domains (
                    id INTEGER PRIMARY KEY AUTOINCREMENT,
                    domain INTEGER
                );

                CREATE TABLE IF NOT EXISTS application_configuration (
                    id INTEGER PRIMARY KEY AUTOINCREMENT,
                    version TEXT
                );

                CREATE TABLE IF NOT EXISTS user (
                    id INTEGER PRIMARY KEY AUTOINCREMENT,
                    name TEXT,
                    email TEXT,
                    authToken TEXT,
                    password TEXT,
                    fcmToken TEXT,
                    createdAt TEXT
                );

                CREATE TABLE IF NOT EXISTS product (
                    id INTEGER PRIMARY KEY AUTOINCREMENT,
                    billingCycle TEXT,
                    identifier TEXT,
                    isPro BOOLEAN,
                    productId INTEGER,
                    productName TEXT,
                    regDate TEXT,
                    serviced INTEGER,
                    status TEXT,
                    suspendUntil TEXT
                );

                    CREATE TABLE IF NOT EXISTS wireguard_data (
                    id INTEGER PRIMARY KEY AUTOINCREMENT,
                    ip TEXT,
                    key TEXT
                );

                CREATE TABLE IF NOT EXISTS enabled_protocols (
                    id INTEGER PRIMARY KEY AUTOINCREMENT,
                    protocol TEXT
                );

                 CREATE TABLE IF NOT EXISTS available_protocols (
                    id INTEGER PRIMARY KEY AUTOINCREMENT,
                    protocol TEXT
                );


            "
        })
        {
            cmd.ExecuteNonQuery();
        }
    }


    public static void InsertServer(Dictionary<string, object> data, string tablename)
    {
        string cols = string.Join(", ", data.Keys);
        string values = string.Join(", ", data.Keys.Select(k => "@" + k));

        // The dictionary keys become both the column names and the parameter names, and null
        // values are stored as SQL NULL. For example, {"id": 5, "country": null} with "servers"
        // gives INSERT INTO servers (id, country) VALUES (@id, @country). An empty dictionary
        // produces "() VALUES ()", which SQLite rejects. The method works for any table despite
        // its name.
        string sql = $"INSERT INTO {tablename} ({cols}) VALUES ({values})";

        using (var conn = GetConnection())
        using (var cmd = new SqliteCommand(sql, conn))
        {
            foreach (var kv in data)
            {
                cmd.Parameters.AddWithValue("@" + kv.Key, kv.Value ?? DBNull.Value);
            }
            cmd.ExecuteNonQuery();
        }
    }

    public static void DeleteFromTable(string table, string where = "")
    {
        // The where text is appended verbatim after WHERE, so it must be a complete SQL condition.
        // A null or blank where deletes every row in the table.
        string sql = $"DELETE FROM {table} {(string.IsNullOrWhiteSpace(where) ? "" : "WHERE " + where)}";
        using (var conn = GetConnection())
        using (var cmd = new SqliteCommand(sql, conn))
        {
            cmd.ExecuteNonQuery();
        }
    }

    public static void UpdateServer(int id, Dictionary<string, object> updates, string tablename)
    {
        // Each key becomes a column assignment. For example, id 7 with {"enable": 1} gives UPDATE
        // t SET enable=@enable WHERE id = @id, and it changes every row with that id. An empty
        // dictionary leaves the SET clause blank, which is invalid SQL.
        string setClause = string.Join(", ", updates.Keys.Select(k => $"{k}=@{k}"));
        string sql = $"UPDATE {tablename} SET {setClause} WHERE id = @id";

        using (var conn = GetConnection())
        using (var cmd = new SqliteCommand(sql, conn))
        {
            foreach (var kv in updates)
            {
                cmd.Parameters.AddWithValue("@" + kv.Key, kv.Value ?? DBNull.Value);
            }
            cmd.Parameters.AddWithValue("@id", id);
            cmd.ExecuteNonQuery();
        }
    }
}
}
