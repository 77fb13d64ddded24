using System;
using System.Data.SQLite;
using System.IO;

namespace MireRa.Device.BluePen.DAL
{
    /// <summary>
    /// Reader of the old pen-note database (DB\PenNote.db) that earlier versions kept the pen strokes
    /// in. Its rows (id, class id, page control id in hex, stroke data) are moved once into the pen
    /// track files of PenDAL at start-up, after which the file is deleted.
    /// </summary>
    public static class BlueNoteDAL
    {
        private static readonly string DBPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"DB\PenNote.db");

        private static SQLiteConnection connection;

        /// <summary>
        /// Opens the database and reads every stored stroke row; close with CloseConnection.
        /// </summary>
        public static SQLiteDataReader ReadAllCoordinate()
        {
            CloseConnection();
            connection = new SQLiteConnection("Data Source=" + DBPath + ";Read Only=True");
            connection.Open();
            return new SQLiteCommand("SELECT * FROM Coordinate", connection).ExecuteReader();
        }

        public static void CloseConnection()
        {
            if (connection == null) return;
            connection.Close();
            connection.Dispose();
            connection = null;
        }
    }
}
