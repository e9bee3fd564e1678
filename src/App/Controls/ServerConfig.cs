/*
 * Holds server and playback settings that persist in Tortavo.xml, in the folder of the executing
 * assembly. The constructor calls Load, which reads the file into a DataSet and takes each value
 * from the first row of its Tortavo table. Each value is read in its own try block, so a missing
 * or malformed one falls back to a default without affecting the rest. Save rewrites the file as a
 * single Tortavo element whose attributes carry every setting, with booleans written as text and
 * parsed back by Convert.ToBoolean.
 */
using System;
using System.Text;
using System.Xml;
using System.IO;
using System.Data;
using System.Reflection;
using Client.Logging;

namespace App.Controls
{
    public class ServerConfig
    {
        /// <summary>
        /// These initial values survive only if Load never reaches the field assignments, as when
        /// the file is missing; a file without a Port attribute sets Port to an empty string
        /// instead.
        /// </summary>
        private string _portnumber = "4462";
        private string _spareSetting;
        private string _regCode;
        /// <summary>
        /// Marquee defaults to true both here and in Load's fallback, unlike the other flags.
        /// </summary>
        private bool _marquee = true;
        private bool _connect = false;
        private string _sname;

        public bool Connect
        {
            set { _connect = value; }
            get { return _connect; }
        }
        public bool Loop
        {
            set { _loop = value; }
            get { return _loop; }
        }
        private bool _loop;
        public bool Shuffle
        {
            set { _shuffle = value; }
            get { return _shuffle; }
        }
        private bool _shuffle;
        public bool Marquee
        {
            set { _marquee = value; }
            get { return _marquee; }
        }
        public string Port
        {
            set { _portnumber = value; }
            get { return _portnumber; }
        }
        public string SpareSetting
        {
            set { _spareSetting = value; }
            get { return _spareSetting; }
        }
        public string RegCode
        {
            set { _regCode = value; }
            get { return _regCode; }
        }
        public string ServerName
        {
            set { _sname = value; }
            get { return _sname; }
        }
        // Constructor.
        //
        public ServerConfig()
        {
            // Read the config file.
            Load();
        }// Constructor.


        // Read the config file.
        public bool Load()
        {
            FileStream fs = null;
            XmlTextReader r = null;
            DataSet ds = null;

            try
            {
                fs = new FileStream(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Tortavo.xml", FileMode.Open);
                ds = new DataSet("Config");
                r = new XmlTextReader(fs);
                // A null resolver stops the reader from fetching external resources the document
                // refers to.
                r.XmlResolver = null;
                // ReadXml infers the schema, so the attributes become string columns of a Tortavo
                // table, which makes the string casts below valid. A missing table or column
                // throws inside the matching try and triggers its fallback.
                ds.ReadXml(r);
                try
                {
                    // Only the first row of the Tortavo table is read; any further rows are
                    // ignored.
                    _sname = (string)ds.Tables["Tortavo"].Rows[0]["ServerName"];
                }
                catch (System.Exception)
                {
                    // An empty string, not null, marks a missing server name.
                    _sname = "";
                }
                try
                {
                    _portnumber = (string)ds.Tables["Tortavo"].Rows[0]["Port"];
                }
                catch (System.Exception)
                {
                    _portnumber = "";
                }
                try
                {
                    _regCode = (string)ds.Tables["Tortavo"].Rows[0]["RegCode"];
                }
                catch (System.Exception)
                {
                    _regCode = "";
                }
                try
                {
                    // Convert.ToBoolean accepts True or False in any letter case; any other text
                    // throws and leaves Shuffle false.
                    _shuffle = Convert.ToBoolean((string)ds.Tables["Tortavo"].Rows[0]["Shuffle"]);
                }
                catch (System.Exception)
                {
                    _shuffle = false;
                }
                try
                {
                    _loop = Convert.ToBoolean((string)ds.Tables["Tortavo"].Rows[0]["Loop"]);
                }
                catch (System.Exception)
                {
                    _loop = false;
                }
                try
                {
                    _marquee = Convert.ToBoolean((string)ds.Tables["Tortavo"].Rows[0]["Marquee"]);
                }
                catch (System.Exception)
                {
                    _marquee = true;
                }
                try
                {
                    _connect = Convert.ToBoolean((string)ds.Tables["Tortavo"].Rows[0]["Connect"]);
                }
                catch (System.Exception)
                {
                    _connect = false;
                }
            }
            catch (FileNotFoundException)
            {
                // The config file cannot be found.
                return false;
            }
			catch(Exception exc)
            {
				// Errors other than a missing file, such as malformed XML or a missing directory
				// (DirectoryNotFoundException is not a FileNotFoundException), are logged, and
				// Load still returns true.
				Logger.WriteLog("fix me "+exc.Message);
            }
            finally
            {
                // Clean up.
                if (fs != null)
                {
                    fs.Close(); fs = null;
                }
                if (r != null)
                {
                    r.Close();
                    r = null;
                }
                ds = null;
            }

            // True means the file was found, not that every value was read.
            return true;
        }// Read the config file.

        // Write to the config file.
        public void Save()
        {

            FileStream fs = null;
            XmlTextWriter w = null;

            try
            {
                // FileMode.Create replaces any existing file, so the file holds only what this
                // call writes.
                fs = new FileStream(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Tortavo.xml", FileMode.Create);
                w = new XmlTextWriter(fs, System.Text.Encoding.Unicode);

                //
                // The config file is an xml file with the following shape:
                //
                //	Config
                //		Tortavo
                //			Shuffle
                //          Loop
                //          Marquee
                //          Connect
                //			ServerName
                //			Port
                //          RegCode

                DataSet ds = new DataSet("Config");
                DataTable conftable = new DataTable("Tortavo");
                ds.Tables.Add(conftable);
                DataColumn column;
                DataRow row;


                // Every column maps to an attribute, so all values sit on one Tortavo element;
                // Load reads them by these same names.
                column = new DataColumn("ServerName", typeof(string), "", MappingType.Attribute);
                conftable.Columns.Add(column);
                column = new DataColumn("Port", typeof(string), "", MappingType.Attribute);
                conftable.Columns.Add(column);
                column = new DataColumn("RegCode", typeof(string), "", MappingType.Attribute);
                conftable.Columns.Add(column);
                column = new DataColumn("Loop", typeof(string), "", MappingType.Attribute);
                conftable.Columns.Add(column);
                column = new DataColumn("Shuffle", typeof(string), "", MappingType.Attribute);
                conftable.Columns.Add(column);
                column = new DataColumn("Marquee", typeof(string), "", MappingType.Attribute);
                conftable.Columns.Add(column);
                column = new DataColumn("Connect", typeof(string), "", MappingType.Attribute);
                conftable.Columns.Add(column);


                // Create new DataRow objects and add to DataTable.
                row = conftable.NewRow();
                row["ServerName"] = _sname;
                row["Port"] = _portnumber;
                row["RegCode"] = _regCode;
                // Booleans assigned to string columns are stored as "True" or "False", which Load
                // turns back into bool.
                row["Shuffle"] = _shuffle;
                row["Loop"] = _loop;
                row["Marquee"] = _marquee;
                row["Connect"] = _connect;

                // Only one row is added, matching Load's use of Rows[0].
                conftable.Rows.Add(row);
                ds.WriteXml(w);
            }
            catch(Exception exc)
            {
                // Failures are logged and not rethrown, and Save returns void, so callers cannot
                // tell whether the file was written.
                Logger.WriteLog("fix me " + exc.Message);
            }
            finally
            {
                // Clean up.
                if (w != null) w.Close();
                // The writer is closed first so its buffered output reaches the stream before fs
                // is closed.
                if (fs != null) fs.Close();
            }
        }// Write to the config file.

    }
}
