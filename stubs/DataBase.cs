// Stand-in for the database of the recording server and the camera library: a DataSet kept in the
// data file (setting DataFile), with a Device table (Area, Device, Longitude, Latitude, High) and a
// Record table (Area, Device, Start, length in seconds).
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using ForestFirePreventionGeography.Properties;

namespace Player
{
    internal static class DataBase
    {
        public static string FilePath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Settings.Default.DataFile); }
        }

        public static DataSet Load()
        {
            DataSet ds = new DataSet();
            ds.ReadXml(FilePath);
            return ds;
        }

        /// <summary>
        /// 某表中某区域某设备的行
        /// </summary>
        public static IEnumerable<DataRow> Rows(string table, string area, string device)
        {
            return Load().Tables[table].Rows.Cast<DataRow>()
                .Where(row => (string)row["Area"] == area && (string)row["Device"] == device);
        }
    }
}
